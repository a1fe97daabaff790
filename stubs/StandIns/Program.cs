// Stand-ins for what these machines lack (see the README), started on loopback:
//   StandIns.exe dlna <SSDP port> [<music folder> <video folder>]   the TV, and the PC's media server given its folders
//   StandIns.exe maj <port> <file>                                   the update server, as an HTTP proxy
// They run until the process is stopped.
using System;
using System.Threading;

namespace StandIns
{
    static class Program
    {
        static void Main(string[] args)
        {
            if (args.Length >= 2 && args[0] == "dlna")
            {
                new PeripheriquesDlna(int.Parse(args[1]), args.Length >= 4 ? args[2] : null, args.Length >= 4 ? args[3] : null);
            }
            else if (args.Length >= 3 && args[0] == "maj")
            {
                new ServeurMaj(int.Parse(args[1]), args[2]);
            }
            else
            {
                Console.WriteLine("StandIns.exe dlna <SSDP port> [<music folder> <video folder>] | maj <port> <file>");
                return;
            }
            Console.WriteLine("Ready.");
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
