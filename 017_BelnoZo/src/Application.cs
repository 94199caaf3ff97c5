using System;
using System.Linq;
using BelnoZo.Presentation;

namespace BelnoZo
{
    class Application
    {
        public void Startup(string[] args)
        {
            new AppConfig().Config();

            // A server given in BELNOZO_SERVER (host[:port], e.g. 127.0.0.1:8443 for the servers' stand-in) is stored,
            // encrypted, as the one to talk to, in the databases the settings make on a first start.
            string server = Environment.GetEnvironmentVariable("BELNOZO_SERVER");
            if (!string.IsNullOrEmpty(server))
            {
                Utilities.Table.RoamingDatabaseLocation = BelnoZo.Business.Settings.RoamingDatabasePath;
                Utilities.Table.LocalDatabaseLocation = BelnoZo.Business.Settings.LocalDatabasePath;
                BelnoZo.Business.Settings.ForceSetServerHostname(server);
            }

            // Any argument that contains "debug", in any case, opens the console, so "--Debug" and
            // "nodebug" both count.
            if (IfStartedWithDebugArgs(args))
            {
                 ConsoleManager.Show();
            }

            // Configuration has to run before this call.
            Presentation.GUIManager.run();
        }

        private static bool IfStartedWithDebugArgs(string[] args)
        {
            return args.Any(a => a.IndexOf("debug", StringComparison.CurrentCultureIgnoreCase) >= 0);
        }
    }
}
