// Command-line front of the simulated Bluetooth probe (see SimulatedBluetoothProbe.cs).
//   mono bin/BluetoothProbeSimulator.exe [--port N] [--serial S] [--name1 NAME] [--name2 NAME]
//        [--inputs 1|2] [--reading1 T|open|cjc] [--reading2 T|open|cjc] [--battery VOLTS]
//        [--caldate yyyy-mm-dd] [--firmware a.b.c.d]
// It prints "listening on 127.0.0.1:<port>" once ready, then reads commands, one a line, on
// stdin: button, disconnect, drop (link lost), reading1 X, reading2 X, battery V, quit. Without
// stdin it runs until killed.
using System;
using System.Globalization;
using System.Threading;

namespace BluetoothProbeSimulator
{
    /// <summary>
    /// Reads the command-line options in pairs into a simulated probe (an unknown option or bad
    /// value prints usage and returns 2; an unpaired last argument is ignored), starts it
    /// listening, and prints the port. It then runs stdin commands until quit or end of input.
    /// After end of input it sleeps forever, so the background listener keeps serving.
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            SimulatedBluetoothProbe probe = new SimulatedBluetoothProbe { Log = Console.Out };
            int port = 0;
            try
            {
                for (int i = 0; i + 1 < args.Length; i += 2)
                {
                    string value = args[i + 1];
                    switch (args[i])
                    {
                        case "--port": port = int.Parse(value, CultureInfo.InvariantCulture); break;
                        case "--serial": probe.SerialNumber = value; break;
                        case "--name1": probe.Sensor1Name = value; break;
                        case "--name2": probe.Sensor2Name = value; break;
                        case "--inputs": probe.Inputs = int.Parse(value, CultureInfo.InvariantCulture); break;
                        case "--reading1": probe.Reading1 = value; break;
                        case "--reading2": probe.Reading2 = value; break;
                        case "--battery": probe.BatteryVolts = decimal.Parse(value, CultureInfo.InvariantCulture); break;
                        case "--caldate": probe.CalibratedAt = DateTime.ParseExact(value, "yyyy-MM-dd", CultureInfo.InvariantCulture); break;
                        case "--firmware": probe.Firmware = new Version(value); break;
                        default: throw new FormatException("unknown option " + args[i]);
                    }
                }
            }
            catch (Exception e)
            {
                Console.Error.WriteLine(e.Message);
                Console.Error.WriteLine("usage: BluetoothProbeSimulator.exe [--port N] [--serial S] [--name1 NAME] [--name2 NAME] [--inputs 1|2] [--reading1 T|open|cjc] [--reading2 T|open|cjc] [--battery VOLTS] [--caldate yyyy-mm-dd] [--firmware a.b.c.d]");
                return 2;
            }
            probe.Start(port);
            Console.WriteLine("listening on 127.0.0.1:" + probe.Port);
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                string[] words = line.Trim().Split(new[] { ' ' }, 2);
                string arg = words.Length > 1 ? words[1] : "";
                switch (words[0])
                {
                    case "button": Console.WriteLine(probe.PressButton() ? "button sent" : "no host"); break;
                    case "disconnect": Console.WriteLine(probe.SwitchOff() ? "disconnect sent" : "no host"); break;
                    case "drop": Console.WriteLine(probe.DropLink() ? "link dropped" : "no host"); break;
                    case "reading1": probe.Reading1 = arg; break;
                    case "reading2": probe.Reading2 = arg; break;
                    case "battery": probe.BatteryVolts = decimal.Parse(arg, CultureInfo.InvariantCulture); break;
                    case "quit": probe.Dispose(); return 0;
                    case "": break;
                    default: Console.WriteLine("commands: button, disconnect, drop, reading1 X, reading2 X, battery V, quit"); break;
                }
            }
            Thread.Sleep(Timeout.Infinite);
            return 0;
        }
    }
}
