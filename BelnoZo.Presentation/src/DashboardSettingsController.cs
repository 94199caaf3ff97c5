/*
 * Shows a settings dialog and copies values between the shared Settings store and the dialog. On
 * load it fills the dialog from Settings, converting bandwidth limits from bytes to the kilobyte
 * values the dialog shows. It also marks settings that SettingFactory reports as fixed, and picks
 * the display language. When the dialog closes, every value except the language is written back to
 * Settings, and the event handlers attached in initialise are removed. The language is saved only
 * through the close button. A separate button refreshes accounts, client settings and messages,
 * and another opens the proxy settings form.
 */
using System;
using BelnoZo.Presentation.Interfaces;
using BelnoZo.Presentation.FormInfo;
using BelnoZo.Business;
using System.Threading;
using System.Globalization;
using BelnoZo.Business.API;

namespace BelnoZo.Presentation
{
    public class DashboardSettingsController : BaseController<IDashboardSettings, DashboardSettingsFormInfo>
    {
        public DashboardSettingsController(IDashboardSettings pGuiInterface) : base(pGuiInterface)
        {
        }

        public DashboardSettingsController(IDashboardSettings pGuiInterface, DashboardSettingsFormInfo pFormInfo) : base(pGuiInterface, pFormInfo)
        {
        }

        /// <summary>
        /// These five subscriptions are matched one for one by removals in the closed handler, so
        /// an event added here also needs removing there.
        /// </summary>
        protected override void initialise()
        {
            _GuiInterface.checkPollMessagesNowClicked += _GuiInterface_checkPollMessagesNowClicked;
            _GuiInterface.proxySettingsClicked += _GuiInterface_proxySettingsClicked;
            _GuiInterface.closeClicked += _GuiInterface_closeClicked;
            _GuiInterface.load += _GuiInterface_load;
            _GuiInterface.closed += _GuiInterface_closed;
        }

        /// <summary>
        /// Runs however the dialog closes, so these values are saved even when the close button is
        /// not used.
        /// </summary>
        private void _GuiInterface_closed(IForm sender)
        {
            Settings.AutoSolveConflicts = _GuiInterface.AutoSolveConflict;
            Settings.AllowImportAsWebDrive = _GuiInterface.AllowImportAsWebDrive;
            // A disabled limit is stored as -1. An enabled one is multiplied up from kilobytes, so
            // entering 64 stores 64000.
            Settings.UploadBytesPerSecond = _GuiInterface.EnableBandwidthUpload ? _GuiInterface.BandwidthUploadSpeedInBytesPerSecond * 1000 : -1; //Settings expects Bytes, not Kilo Bytes so we need *1000
            Settings.DownloadBytesPerSecond = _GuiInterface.EnableBandwidthDownload ? _GuiInterface.BandwidthDownloadSpeedInBytesPerSecond * 1000 : -1; //Settings expects Bytes, not Kilo Bytes so we need *1000
            Settings.AllowFolderSync = _GuiInterface.AllowFolderSync;
            Settings.MountForAllUsers = _GuiInterface.MountForAllUsers;

            _GuiInterface.checkPollMessagesNowClicked -= _GuiInterface_checkPollMessagesNowClicked;
            _GuiInterface.proxySettingsClicked -= _GuiInterface_proxySettingsClicked;
            _GuiInterface.closeClicked -= _GuiInterface_closeClicked;
            _GuiInterface.load -= _GuiInterface_load;
            _GuiInterface.closed -= _GuiInterface_closed;
        }

        private void _GuiInterface_load()
        {
            _GuiInterface.AutoSolveConflict = Settings.AutoSolveConflicts;
            _GuiInterface.AllowImportAsWebDrive = Settings.AllowImportAsWebDrive;
            // Bandwidth controls are available unless Settings forces legacy sync.
            _GuiInterface.EnableBandwidthControl = !Settings.ForceLegacySync;
            // Any value above zero counts as a limit, so both 0 and -1 show the checkbox cleared.
            _GuiInterface.EnableBandwidthUpload = Settings.UploadBytesPerSecond > 0;
            _GuiInterface.EnableBandwidthDownload = Settings.DownloadBytesPerSecond > 0;
            // With no limit stored, the field is prefilled with 50. A stored 200000 shows as 200.
            _GuiInterface.BandwidthUploadSpeedInBytesPerSecond = Settings.UploadBytesPerSecond > 0 ? Settings.UploadBytesPerSecond / 1000 : 50; //Settings expects Bytes, not Kilo Bytes so we need /1000
            _GuiInterface.BandwidthDownloadSpeedInBytesPerSecond = Settings.DownloadBytesPerSecond > 0 ? Settings.DownloadBytesPerSecond / 1000 : 50; //Settings expects Bytes, not Kilo Bytes so we need /1000
            _GuiInterface.AllowFolderSync = Settings.AllowFolderSync;
            _GuiInterface.MountForAllUsers = Settings.MountForAllUsers;

            // Each flag is looked up by setting name, so these strings must match the names
            // SettingFactory uses.
            var lDashboardFixedSettings = new DashboardFixedSettings()
            {
                LanguageFixed = SettingFactory.isFixed("Language"),
                AutoSolveConflict = SettingFactory.isFixed("AutoSolveConflicts"),
                ImportAsWebDrive = SettingFactory.isFixed("AllowImportAsWebDrive"),
                MountForAllUsers = SettingFactory.isFixed("MountForAllUsers"),
                AllowfolderSync = SettingFactory.isFixed("AllowFolderSync")
            };

            _GuiInterface.SetFixedSettings(lDashboardFixedSettings);

            GUILanguage lLanguage;

            try
            {
                // The hyphen is removed to form an enum name, so "EN-UK" becomes "ENUK".
                // Enum.Parse is case-sensitive here, and any failure, including a null Language
                // throwing on Replace, falls back to ENUK.
                var lTemp = Settings.Language.Replace("-", "");
                lLanguage = (GUILanguage)Enum.Parse(typeof(GUILanguage), lTemp);
            }
            catch
            {
                lLanguage = GUILanguage.ENUK;
            }

            _GuiInterface.SetLanguage(lLanguage);
        }

        /// <summary>
        /// The language is applied only on this path. Closing the dialog any other way keeps the
        /// previous language, while the other settings are still saved by the closed handler.
        /// </summary>
        private void _GuiInterface_closeClicked()
        {
            GUILanguage lLanguage = _GuiInterface.GetLanguage();
            // This reverses the load step by putting a hyphen after the first two characters, so
            // ENUK becomes "EN-UK".
            var lTempLang = lLanguage.ToString().Insert(2, "-");
            // The string comparison is case-sensitive. The culture is changed and stored only when
            // the text differs.
            if (Settings.Language != lTempLang)
            {
                GUIManager.setCulture(lTempLang);
                Settings.Language = lTempLang;
            }

            _GuiInterface.Close();
        }

        private void _GuiInterface_proxySettingsClicked()
        {
            ShowProxyCredentialResetterForm();
        }

        /// <summary>
        /// Sets AskProxyCredentials, clears the ACL and workspace factories, and queues an account
        /// info update for each logged-on account. It then sends an asynchronous client settings
        /// request and polls straight away.
        /// </summary>
        private void _GuiInterface_checkPollMessagesNowClicked()
        {
            Settings.AskProxyCredentials = true;

            AclFactory.CleanUp();
            WorkspaceFactory.CleanUp();

            AccountFactory.getLoggedOnAccounts().ForEach(AccountTask.getInstance().updateAccountInfo);
            ApiTaskFactory.getInstance().GetClientSettings().sendAsync();

            PollTask.Poll();
        }

        private void setCulture(string pCulture)
        {
            try
            {
                Thread.CurrentThread.CurrentUICulture = new CultureInfo(pCulture);
                Thread.CurrentThread.CurrentCulture = new CultureInfo(pCulture);
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Being protected and virtual, this lets a derived controller change how the proxy
        /// settings form is opened.
        /// </summary>
        protected virtual void ShowProxyCredentialResetterForm()
        {
            GUIManager.show(new ProxySettingsFormInfo());
        }
    }
}
