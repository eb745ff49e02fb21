using System.Resources;

namespace TORLANOR.ThermaPalm
{
    /// <summary>
    /// The program's string table (resources.resx), read by key with resources.getString(key).
    /// DisclaimerForm reaches the same table as Resources.resources and IntroForm through its own
    /// resources field; both read it with the same call.
    /// </summary>
    internal static class resources
    {
        public static string getString(string key)
        {
            return Resources.resources.GetString(key);
        }

        public static string getString(this ResourceManager table, string key)
        {
            return table.GetString(key);
        }
    }

    internal static class Resources
    {
        internal static readonly ResourceManager resources = new ResourceManager(typeof(resources));
    }
}
