// Stands in for the serial probe (a PT1000 or thermistor probe wired to a COM port), which is a
// device this machine does not have. See SimulatedSerialProbe for what it answers.
using System;
using System.Globalization;
using System.Threading;

namespace SerialProbeSimulator
{
    static class Program
    {
        const string Usage =
@"SerialProbeSimulator [options]  - a serial probe on a pseudo-terminal (prints ""pty <path>"")
  --type pt1000|thermistor   probe type (default pt1000)
  --count N                  raw conversion count it reports (low 24 bits)
  --ambient N                raw ambient count (low 16 bits; 46169 is about 20 C)
  --serial TEXT              serial number (up to 16 characters)
  --coef a,b,c[,d]           flash constants: alpha,delta,beta (PT1000) or A,B,C,D (thermistor)
  --cal t:n,t:n,...          calibration points: temperature in C and its count (1 to 6)
  --caldate yyyy-mm-dd       calibration date
  --errortemp T              ambient error temperature in the flash
  --firmware a.b.c           firmware version
  --link PATH                also make PATH a symbolic link to the pty
  --garble K                 a noisy line: flip a bit of byte K of every reply (-1 the last)
Lines on standard input change the reading: ""count N"" or ""ambient N"".";

        static int Main(string[] args)
        {
            SimulatedSerialProbe probe;
            try
            {
                probe = SimulatedSerialProbe.FromArguments(args);
            }
            catch (Exception e)
            {
                Console.Error.WriteLine(e.Message);
                Console.Error.WriteLine(Usage);
                return 2;
            }
            probe.Open();
            Console.WriteLine("pty " + probe.PtyPath);
            probe.Reset += delegate { Console.WriteLine("reset"); };
            Thread input = new Thread(delegate()
            {
                string line;
                while ((line = Console.ReadLine()) != null)
                {
                    string[] parts = line.Trim().Split(' ');
                    uint value;
                    if (parts.Length != 2 || !uint.TryParse(parts[1], NumberStyles.Integer, CultureInfo.InvariantCulture, out value))
                        continue;
                    // Count and AmbientCount are set from this thread while Run answers on the
                    // main one, so a new value shows up in the next result register read.
                    if (parts[0] == "count")
                        probe.Count = value;
                    else if (parts[0] == "ambient")
                        probe.AmbientCount = value;
                }
            });
            input.IsBackground = true;
            input.Start();
            probe.Run();
            return 0;
        }
    }
}
