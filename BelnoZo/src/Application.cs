/*
 * Starts the program: it runs AppConfig, shows the console when an argument contains "debug", then
 * runs the GUI.
 */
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

            if (IfStartedWithDebugArgs(args))
            {
                 ConsoleManager.Show();
            }

            Presentation.GUIManager.run();
        }

        private static bool IfStartedWithDebugArgs(string[] args)
        {
            // The match is a case-insensitive substring test, so "-Debug" also counts.
            return args.Any(a => a.IndexOf("debug", StringComparison.CurrentCultureIgnoreCase) >= 0);
        }
    }
}
