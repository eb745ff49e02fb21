// Stand-in for OpenNETCF.Desktop.Communication (RAPI, the desktop's link to a Windows CE handheld
// over ActiveSync), which cannot be had here. The "device" is the handheld program's own registry
// on this machine: Mono keeps a registry as folders holding values.xml, so the setting
// THERMAPALM_DEVICE_REGISTRY names the registry folder the handheld program uses (the one holding
// CurrentUser/ and LocalMachine/, e.g. $HOME/.mono/registry of the account it runs under, with
// MONO_REGISTRY_PATH set to the same folder). The device is present when that folder exists.
// Only the members ThermaPalm Basic+ Sync calls are present.
using System;
using System.IO;
using System.Threading;

namespace OpenNETCF.Desktop.Communication
{
    public class RAPI
    {
        private bool connected;

        /// <summary>The folder of the handheld's registry, from THERMAPALM_DEVICE_REGISTRY.</summary>
        internal static string DeviceFolder
        {
            get { return Environment.GetEnvironmentVariable("THERMAPALM_DEVICE_REGISTRY"); }
        }

        public bool DevicePresent
        {
            get { return !string.IsNullOrEmpty(DeviceFolder) && Directory.Exists(DeviceFolder); }
        }

        public bool Connected
        {
            get { return connected; }
        }

        /// <summary>Waits up to timeoutSeconds for the device (only while waitForInit is true).</summary>
        public void Connect(bool waitForInit, int timeoutSeconds)
        {
            DateTime until = DateTime.Now.AddSeconds(waitForInit ? timeoutSeconds : 0);
            while (!DevicePresent && DateTime.Now < until)
                Thread.Sleep(100);
            connected = DevicePresent;
        }

        public void Disconnect()
        {
            connected = false;
        }
    }
}
