// Stand-in for the cross-marketing server: the console entry point. Listens on the prefix given
// as the first argument, else on http://127.0.0.1:<PORT>/ from the PORT setting, else on
// CrossMarketingServer.DefaultPrefix, until Ctrl-C or the process is stopped.
using System;
using System.Threading;

namespace CrossMarketing
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            string prefix = CrossMarketingServer.DefaultPrefix;
            string port = Environment.GetEnvironmentVariable("PORT");
            if (args.Length > 0) prefix = args[0];
            else if (!string.IsNullOrEmpty(port)) prefix = "http://127.0.0.1:" + port + "/";

            CrossMarketingServer server = new CrossMarketingServer();
            server.Start(prefix);
            Console.WriteLine("cross-marketing server listening on " + server.Prefix);

            ManualResetEventSlim end = new ManualResetEventSlim(false);
            Console.CancelKeyPress += (sender, e) => { e.Cancel = true; end.Set(); };
            end.Wait();
            server.Stop();
            Console.WriteLine("cross-marketing server stopped");
            return 0;
        }
    }
}
