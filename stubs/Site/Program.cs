// Starts the stand-in for the deals site: `dotnet run --project stubs/Site -- PORT`.
using System;
using System.Threading;

namespace Site
{
    class Program
    {
        static void Main(string[] args)
        {
            int port = args.Length > 0 ? int.Parse(args[0]) : 8080;
            var server = new SiteServer(port);
            server.Start();
            Console.WriteLine("Site stand-in listening on http://127.0.0.1:{0}/", port);
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
