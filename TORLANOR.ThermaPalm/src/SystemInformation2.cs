using System;
using System.Runtime.InteropServices;
using System.Text;
using Microsoft.WindowsCE.Forms;

namespace TORLANOR.ThermaPalm
{
    /// <summary>
    /// The kind of device the program runs on, for the layouts that differ by device. Windows CE
    /// devices name their maker in the OEM information; off Windows CE the program runs in
    /// ordinary windows and is none of them.
    /// </summary>
    internal static class SystemInformation2
    {
        private const uint SPI_GETOEMINFO = 258;

        [DllImport("coredll.dll")]
        private static extern bool SystemParametersInfo(uint action, uint size, StringBuilder info, uint winIni);

        private static bool OnWindowsCE
        {
            get { return Environment.OSVersion.Platform == PlatformID.WinCE; }
        }

        private static string OemInfo
        {
            get
            {
                StringBuilder info = new StringBuilder(128);
                SystemParametersInfo(SPI_GETOEMINFO, (uint)info.Capacity, info, 0);
                return info.ToString();
            }
        }

        /// <summary>A Windows CE device that is no Pocket PC: forms fill the screen.</summary>
        internal static bool IsGenericWindowsCE
        {
            get { return OnWindowsCE && SystemSettings.Platform == WinCEPlatform.WinCEGeneric; }
        }

        internal static bool IsDT430
        {
            get { return OnWindowsCE && OemInfo.IndexOf("DT430", StringComparison.OrdinalIgnoreCase) >= 0; }
        }

        internal static bool IsAceeca
        {
            get { return OnWindowsCE && OemInfo.IndexOf("Aceeca", StringComparison.OrdinalIgnoreCase) >= 0; }
        }
    }
}
