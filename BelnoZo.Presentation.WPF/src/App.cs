using System.Windows;
using BelnoZo.Presentation.Interfaces;

namespace BelnoZo.Presentation.WPF
{
    /// <summary>
    /// The WPF application GUIManager bootstraps and runs (written for the build after the macOS App in 015: the
    /// tree has none). It creates its AppController through 068's GUIManager, raises started once WPF has
    /// started, forwards unhandled GUI-thread exceptions, and asks the controller to exit when Windows ends the
    /// session. It runs until the controller calls Shutdown, not when the last window closes. openDashboard and
    /// servicesCalled have no source here (no tray icon or service pipe in this assembly).
    /// </summary>
    public class App : Application, IApp
    {
        public event ClickEventHandler openDashboard;
        public event startedEventHandler started;
        public event exitEventHandler exit;
        public event exceptionEventHandler encounteredException;
        public event genericEventHandler<string, string> servicesCalled;

        public App()
        {
            ShutdownMode = ShutdownMode.OnExplicitShutdown;
            DispatcherUnhandledException += (sender, e) =>
            {
                encounteredException?.Invoke(e.Exception);
                e.Handled = true;
            };
            SessionEnding += (sender, e) => exit?.Invoke();
            Controller = global::BelnoZo.Presentation.GUIManager.createController(global::BelnoZo.Presentation.GUIManager.createInvoker<IApp>(this));
        }

        /// <summary>
        /// The AppController of this application (GUIManager.exit goes through it).
        /// </summary>
        public object Controller { get; }

        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);
            started?.Invoke();
        }
    }
}
