/*
 * Runs a dialog that the presentation layer shows, with an OK button and a link to proxy settings.
 * OK closes the form and exits the application. The proxy link sets OpenProxySettings, shows the
 * proxy settings form, then closes this form. When the form closes, all handlers are detached, and
 * the application exits unless the proxy path was taken.
 */
namespace BelnoZo.Presentation
{
    using Logging;
    using Interfaces;
    using FormInfo;

    public class NoClientSettingsController : BaseController<INoClientSettings, NoClientSettingsFormInfo>
    {
        private static readonly ILog log = LogManager.GetClassLogger(typeof(NoClientSettingsController));

        #region Public properties
        public NoClientSettingsController(INoClientSettings pGuiInterface)
            : base(pGuiInterface)
        {
        }

        public NoClientSettingsController(INoClientSettings pGuiInterface, NoClientSettingsFormInfo pFormInfo)
            : base(pGuiInterface, pFormInfo)
        {
        }

        /// <summary>
        /// Stays false on OK or a plain close; only the proxy link sets it, and MyGui_closed reads
        /// it to skip exiting.
        /// </summary>
        public bool OpenProxySettings
        {
            get;
            set;
        }
        #endregion Public properties

        protected override void initialise()
        {
            MyGui.closed += MyGui_closed;
            MyGui.OkClicked += MyGui_OkClicked;
            MyGui.OpenProxySettingsClicked += MyGui_OpenProxySettingsClicked;
        }

        private void MyGui_OpenProxySettingsClicked()
        {
            log.Debug("User clicked open ProxySettings.");

            // Set before MyGui.Close so the flag is already true when the closed handler runs.
            this.OpenProxySettings = true;
            GUIManager.show(new ProxySettingsFormInfo());
            MyGui.Close();
        }

        private void MyGui_OkClicked()
        {
            log.Debug("User clicked ok. Closing the client");
            MyGui.Close();
            GUIManager.exit(false);
        }

        void MyGui_closed(IForm sender)
        {
            // Detaches the three handlers that initialise attached, so this controller stops
            // reacting to the form once it has closed.
            MyGui.closed -= this.MyGui_closed;
            MyGui.OkClicked -= this.MyGui_OkClicked;
            MyGui.OpenProxySettingsClicked -= this.MyGui_OpenProxySettingsClicked;
            if (!OpenProxySettings)
            {
                GUIManager.exit(false);
            }
        }
    }
}
