// Stand-in for the remote bookkeeping service: serves the program's endpoints on localhost from a
// seed data file, keeping its data in memory.
using System;

namespace BookkeepingService
{
    public static class Program
    {
        /// <summary>
        /// Usage: BookkeepingService PORT SEED.XML
        /// </summary>
        public static int Main(string[] args)
        {
            if (args.Length != 2)
            {
                Console.Error.WriteLine("usage: BookkeepingService PORT SEED.XML");
                return 2;
            }
            Service service = new Service(args[1]);
            service.Start(Convert.ToInt32(args[0]));
            Console.WriteLine("bookkeeping stand-in listening on http://localhost:" + args[0] + "/ (Ctrl+C stops it)");
            System.Threading.Thread.Sleep(System.Threading.Timeout.Infinite);
            return 0;
        }
    }
}
