/*
 * Reports whether the device platform is generic Windows CE, via SystemSettings.
 */
namespace TORLANOR.LargeButtonListBoxExtender
{
	internal static class SystemDefs
	{
		public static bool isWindowsCE()
		{
			return (Microsoft.WindowsCE.Forms.SystemSettings.Platform == Microsoft.WindowsCE.Forms.WinCEPlatform.WinCEGeneric);
		}
	}
}
