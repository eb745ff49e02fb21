// Stands in for Microsoft.WindowsCE.Forms.SystemSettings and WinCEPlatform of the .NET Compact
// Framework. This machine is no Pocket PC or Smartphone, so it reports a generic Windows CE
// platform, the kind whose programs run in ordinary windows.
namespace Microsoft.WindowsCE.Forms
{
    public enum WinCEPlatform
    {
        WinCEGeneric = 0,
        PocketPC = 1,
        Smartphone = 2,
    }

    public static class SystemSettings
    {
        public static WinCEPlatform Platform
        {
            get { return WinCEPlatform.WinCEGeneric; }
        }
    }
}
