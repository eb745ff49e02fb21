// Part of the USB probe driver stand-in: the simulated USB probe. The USB protocol is not known
// here, so the "device" is the environment variable THERMAPALM_USB_PROBE:
//     <reading in °C>;<serial number>;<calibration date yyyy-mm-dd>   e.g. 21.4;USB12345;2024-03-01
// The probe is attached while the variable holds such a value and detached when it is empty or
// unset. It is read afresh on every use, so changing it plugs, unplugs or changes the probe.
// "@<file>" names a file holding that value instead, so the probe of a running program can be
// plugged (write the file) or unplugged (remove or empty it) from outside.
using System;
using System.Globalization;
using System.IO;

internal sealed class SimulatedUSBProbe
{
    internal const string Setting = "THERMAPALM_USB_PROBE";

    internal decimal Reading;
    internal string SerialNumber;
    internal DateTime CalibratedAt;

    /// <summary>Returns the attached probe, or null when none is attached.</summary>
    internal static SimulatedUSBProbe Attached()
    {
        string setting = Environment.GetEnvironmentVariable(Setting);
        if (setting != null && setting.StartsWith("@"))
        {
            try
            {
                setting = File.ReadAllText(setting.Substring(1)).Trim();
            }
            catch (IOException)
            {
                setting = null;
            }
        }
        if (string.IsNullOrEmpty(setting))
            return null;
        string[] parts = setting.Split(';');
        SimulatedUSBProbe probe = new SimulatedUSBProbe();
        if (parts.Length != 3
            || !decimal.TryParse(parts[0], NumberStyles.Number, CultureInfo.InvariantCulture, out probe.Reading)
            || !DateTime.TryParseExact(parts[2], "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out probe.CalibratedAt))
            return null;
        probe.SerialNumber = parts[1];
        return probe;
    }
}
