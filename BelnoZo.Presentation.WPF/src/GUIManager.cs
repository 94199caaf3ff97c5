/*
 * Adapts the WPF application to the IGUIManager interface. bootstrap creates the one App held in a
 * static field, and run and exit both use that instance, so bootstrap must come first. GUI objects
 * are built by reflection from a type name and then shown modeless or modal depending on their
 * type. A Dispatcher-backed synchronizer lets other code reach the GUI thread.
 */
using System;
using System.Windows;
using BelnoZo.Presentation.Interfaces;

namespace BelnoZo.Presentation.WPF
{
    class GUIManager : IGUIManager
    {
        /// <summary>
        /// Shared by every GUIManager instance and null until bootstrap runs, so run or exit called
        /// before it hit a null reference.
        /// </summary>
        static App app;
        static readonly Logging.ILog log = Logging.LogManager.GetClassLogger(typeof(GUIManager));

        public GUIManager()
        {
        }

        public void bootstrap()
        {
            app = new App();
        }

        public void run()
        {
            // Blocks the calling thread in the WPF message loop until the application shuts down.
            app.Run();
        }

        /// <summary>
        /// Hands shutdown to the App's controller, which must be an AppController; pShowWarning is
        /// passed through unchanged.
        /// </summary>
        public void exit(bool pShowWarning)
        {
            ((AppController)app.Controller).ExitApplication(pShowWarning);
        }

        public object createGui(string pName)
        {
            try
            {
                log.Info("Creating Gui for " + pName);
                // pName is a type name inside BelnoZo.Presentation.WPF with a parameterless
                // constructor. The true flag makes an unknown name throw, which is caught below,
                // so the caller gets null.
                return Activator.CreateInstance(Type.GetType("BelnoZo.Presentation.WPF." + pName, true));
            }
            catch (Exception e)
            {
                // Exceptions thrown inside the created type's constructor arrive wrapped by
                // reflection, so the inner message is the useful one when present.
                string lMessage = e.InnerException != null ? e.InnerException.Message : e.Message;
                log.Error("Creating Gui failed for: " + pName + "\nwith exception:\n" + lMessage + "\nwith stacktrace:\n" + e.StackTrace);
            }
            return null;
        }

        /// <summary>
        /// Object kann ein Form (Winforms) oder Window (WPF) sein
        /// </summary>
        /// <param name="pGui"></param>
        public void show(object pGui)
        {
            // Checked in this order: WinForms wrapper, then WPF window, then any other IShowable.
            // An object matching none is silently ignored.
            if (pGui is IForm)
            {//winforms
                ((IForm)pGui).Show(); return;
            }
            if (pGui is Window)
            {//wpf
                ((Window)pGui).Show(); return;
            }

            if (pGui is IShowable)
            {
                ((IShowable)pGui).Show();
            }
        }

        public void notify(INotification pNotification)
        {
        }

        public void notify(ISpecificNotification pNotification)
        {
        }

        public Threading.ThreadSwitcher getGuiSynchronizer()
        {
            // The throwaway Window only supplies a Dispatcher, and that Dispatcher belongs to the
            // thread calling this method, so the synchronizer targets whichever thread calls it.
            return new DispatcherThreadSwitcherAdapter((new Window()).Dispatcher);
        }

        /// <summary>
        /// Unlike show, this has no IShowable branch, so such objects are never shown here.
        /// </summary>
        public void showDialog(object pGui)
        {
            if (pGui is IForm)
            {//winforms
                ((IForm)pGui).showDialog();
                return;
            }
            if (pGui is Window)
            {//wpf
                ((Window)pGui).ShowDialog();
                return;
            }
        }


        public void setCulture(string pCulture)
        {
            try
            {
                // Both the resource-lookup culture and the formatting culture are set, on the
                // current thread only. An unknown culture name throws on the first assignment and
                // is written to the console, leaving both previous cultures in place.
                System.Threading.Thread.CurrentThread.CurrentUICulture = new System.Globalization.CultureInfo(pCulture);
                System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo(pCulture);
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
            }
        }

        public void RunInstaller()
        {
        }
    }


}
