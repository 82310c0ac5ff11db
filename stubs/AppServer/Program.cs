// Stand-in for the company's application server: arguments are the port and the idle seconds.
using System;
using System.Threading;

namespace AppServer
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            int port = int.Parse(args[0]);
            int idleSeconds = args.Length > 1 ? int.Parse(args[1]) : 600;
            using (AppServerHost host = new AppServerHost(port, TimeSpan.FromSeconds(idleSeconds)))
            {
                Thread.Sleep(Timeout.Infinite);
            }
        }
    }
}
