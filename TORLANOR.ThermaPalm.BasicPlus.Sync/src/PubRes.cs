/*
 * Exposes button images by name from a resource file. Each getter fetches the image afresh from
 * the resource manager and casts it to Bitmap.
 */
using System.Drawing;
using System.Resources;

namespace TORLANOR.ThermaPalm.BasicPlus.Sync
{
    /// <summary>
    /// The images of the task dialog buttons, from PubRes.resx.
    /// </summary>
    internal static class PubRes
    {
        /// <summary>
        /// Looks up resources named after PubRes's full type name in its own assembly.
        /// </summary>
        private static readonly ResourceManager resourceMan = new ResourceManager(typeof(PubRes));

        internal static Bitmap settingsIcon
        {
            get { return (Bitmap) resourceMan.GetObject("settingsIcon"); }
        }

        internal static Bitmap abortIcon
        {
            get { return (Bitmap) resourceMan.GetObject("abortIcon"); }
        }

        internal static Bitmap retryIcon
        {
            get { return (Bitmap) resourceMan.GetObject("retryIcon"); }
        }
    }
}
