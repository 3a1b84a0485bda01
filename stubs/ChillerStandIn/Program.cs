// The stand-in chiller as a program: ChillerStandIn <port> [REG=VALUE ...] (hex). It answers on
// the port and prints one line per frame until it is ended (Ctrl+C or kill).
using System;
using System.Globalization;
using System.Threading;

namespace ChillerStandIn
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length < 1)
            {
                Console.Error.WriteLine("usage: ChillerStandIn <port> [REG=VALUE ...]   (REG and VALUE in hex)");
                return 2;
            }
            var chiller = new StandInChiller(args[0]);
            for (int i = 1; i < args.Length; i++)
            {
                string[] pair = args[i].Split('=');
                chiller.Registers[int.Parse(pair[0], NumberStyles.HexNumber)] = ushort.Parse(pair[1], NumberStyles.HexNumber);
            }
            chiller.Log = line => Console.WriteLine(line);
            Console.WriteLine("stand-in chiller on " + args[0]);
            Thread.Sleep(Timeout.Infinite);
            return 0;
        }
    }
}
