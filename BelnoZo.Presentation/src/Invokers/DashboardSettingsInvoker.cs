/*
 * Passes a dashboard settings form's traffic across threads. It wraps an IDashboardSettings view
 * and implements the same interface, so callers can use it in place of the form. Clicks raised by
 * the wrapped form go to private handlers, which re-raise this class's own events through
 * MainSwitcher. Each property, and the language and fixed-settings calls, reach the form through
 * GuiSwitcher. The constructor hooks four form events and the closed handler unhooks the same
 * four, so forwarding stops once the form reports it closed.
 */
using BelnoZo.Presentation.Interfaces;
using Threading;

namespace BelnoZo.Presentation.Invokers
{
    public class DashboardSettingsInvoker : BaseFormInvoker<IDashboardSettings>, IDashboardSettings
    {

        /// <summary>
        /// The base constructor runs before this body, so _objGuiInterface already holds the
        /// wrapped form when the subscriptions below are made.
        /// </summary>
        public DashboardSettingsInvoker(IDashboardSettings pGuiInterface)
            : base(pGuiInterface)
        {
            // Each subscription stores a delegate to this invoker in the form's event, so the form
            // keeps the invoker reachable until the closed handler removes them again.
            _objGuiInterface.checkPollMessagesNowClicked += _objGuiInterface_checkPollMessagesNowClicked;
            _objGuiInterface.closeClicked += _objGuiInterface_closeClicked;
            _objGuiInterface.proxySettingsClicked += _objGuiInterface_proxySettingsClicked;
            _objGuiInterface.closed += _objGuiInterface_closed;
        }

        /// <summary>
        /// Runs when the wrapped form reports it closed. It detaches every handler added in the
        /// constructor, including itself, so later clicks and any second closed event are no longer
        /// forwarded.
        /// </summary>
        void _objGuiInterface_closed(IForm sender)
        {
            _objGuiInterface.checkPollMessagesNowClicked -= _objGuiInterface_checkPollMessagesNowClicked;
            _objGuiInterface.closeClicked -= _objGuiInterface_closeClicked;
            _objGuiInterface.proxySettingsClicked -= _objGuiInterface_proxySettingsClicked;
            // Removing this handler while it is running is allowed, because a raised event keeps
            // the delegate list it started with; the removal only affects later raises of closed.
            _objGuiInterface.closed -= _objGuiInterface_closed;
        }

        #region IDashboardSettings Members

        #region Events

        /// <summary>
        /// Subscribers attach to these events rather than to the form; the form's own clicks reach
        /// them only through the matching private handlers below.
        /// </summary>
        public event ClickEventHandler closeClicked;

        public event ClickEventHandler proxySettingsClicked;

        public event ClickEventHandler checkPollMessagesNowClicked;

        /// <summary>
        /// When MainSwitcher reports that a switch is required, the handler passes itself to
        /// runAsync, so the repeated entry makes the same check again. The event is raised only
        /// from a call where no switch is required.
        /// </summary>
        void _objGuiInterface_proxySettingsClicked()
        {
            var evtSwitcher = new TypeSafeAsyncThreadSwitcher(MainSwitcher);
            if (evtSwitcher.SwitchRequired)
            {
                evtSwitcher.runAsync(_objGuiInterface_proxySettingsClicked);
            }
            else
            {
                // With no subscribers the null-conditional call does nothing, so a click that
                // arrives before anyone has attached is dropped without an exception.
                proxySettingsClicked?.Invoke();
            }
        }

        /// <summary>
        /// Uses the same self-retry through MainSwitcher as the proxy settings handler, for the
        /// close click.
        /// </summary>
        void _objGuiInterface_closeClicked()
        {
            var evtSwitcher = new TypeSafeAsyncThreadSwitcher(MainSwitcher);
            if (evtSwitcher.SwitchRequired)
            {
                evtSwitcher.runAsync(_objGuiInterface_closeClicked);
            }
            else
            {
                closeClicked?.Invoke();
            }
        }

        /// <summary>
        /// Uses the same self-retry pattern, for the form's poll-messages-now click.
        /// </summary>
        void _objGuiInterface_checkPollMessagesNowClicked()
        {
            var evtSwitcher = new TypeSafeAsyncThreadSwitcher(MainSwitcher);
            if (evtSwitcher.SwitchRequired)
            {
                evtSwitcher.runAsync(_objGuiInterface_checkPollMessagesNowClicked);
            }
            else
            {
                checkPollMessagesNowClicked?.Invoke();
            }
        }

        #endregion

        #region Properties
        /// <summary>
        /// Each setter hands its value to runAsync and returns nothing, while each getter uses run
        /// and returns its result. Both lambdas call this property again rather than the form, so
        /// the retried call goes through the same check. For example, setting AutoSolveConflict =
        /// true where a switch is required passes true to runAsync; the re-entered setter finds no
        /// switch required and writes true to the form.
        /// </summary>
        public bool AutoSolveConflict
        {
            set
            {
                var evtSwitcher = new TypeSafeAsyncThreadSwitcher<bool>(GuiSwitcher);
                if (evtSwitcher.SwitchRequired)
                {
                    evtSwitcher.runAsync(v => { AutoSolveConflict = v; }, value);
                }
                else
                {
                    _objGuiInterface.AutoSolveConflict = value;
                }
            }
            get
            {
                var runner = new TypeSafeThreadSwitcher<bool>(GuiSwitcher);
                if (runner.SwitchRequired)
                {
                    // The value returned here is whatever run yields from the re-entered getter,
                    // which reads the form.
                    return runner.run(() => { return AutoSolveConflict; });
                }
                else
                {
                    return _objGuiInterface.AutoSolveConflict;
                }
            }
        }

        public bool AllowImportAsWebDrive
        {
            set
            {
                var evtSwitcher = new TypeSafeAsyncThreadSwitcher<bool>(GuiSwitcher);
                if (evtSwitcher.SwitchRequired)
                {
                    evtSwitcher.runAsync(v => { AllowImportAsWebDrive = v; }, value);
                }
                else
                {
                    _objGuiInterface.AllowImportAsWebDrive = value;
                }
            }
            get
            {
                var runner = new TypeSafeThreadSwitcher<bool>(GuiSwitcher);
                if (runner.SwitchRequired)
                {
                    return runner.run(() => { return AllowImportAsWebDrive; });
                }
                else
                {
                    return _objGuiInterface.AllowImportAsWebDrive;
                }
            }
        }

        /// <summary>
        /// This is the general bandwidth toggle; the upload and download toggles below are separate
        /// properties, and this class does not tie their values to one another.
        /// </summary>
        public bool EnableBandwidthControl
        {
            set
            {
                var evtSwitcher = new TypeSafeAsyncThreadSwitcher<bool>(GuiSwitcher);
                if (evtSwitcher.SwitchRequired)
                {
                    evtSwitcher.runAsync(v => { EnableBandwidthControl = v; }, value);
                }
                else
                {
                    _objGuiInterface.EnableBandwidthControl = value;
                }
            }
            get
            {
                var runner = new TypeSafeThreadSwitcher<bool>(GuiSwitcher);
                if (runner.SwitchRequired)
                {
                    return runner.run(() => { return EnableBandwidthControl; });
                }
                else
                {
                    return _objGuiInterface.EnableBandwidthControl;
                }
            }
        }

        public bool EnableBandwidthUpload
        {
            set
            {
                var evtSwitcher = new TypeSafeAsyncThreadSwitcher<bool>(GuiSwitcher);
                if (evtSwitcher.SwitchRequired)
                {
                    evtSwitcher.runAsync(v => { EnableBandwidthUpload = v; }, value);
                }
                else
                {
                    _objGuiInterface.EnableBandwidthUpload = value;
                }
            }
            get
            {
                var runner = new TypeSafeThreadSwitcher<bool>(GuiSwitcher);
                if (runner.SwitchRequired)
                {
                    return runner.run(() => { return EnableBandwidthUpload; });
                }
                else
                {
                    return _objGuiInterface.EnableBandwidthUpload;
                }
            }
        }

        public bool EnableBandwidthDownload
        {
            set
            {
                var evtSwitcher = new TypeSafeAsyncThreadSwitcher<bool>(GuiSwitcher);
                if (evtSwitcher.SwitchRequired)
                {
                    evtSwitcher.runAsync(v => { EnableBandwidthDownload = v; }, value);
                }
                else
                {
                    _objGuiInterface.EnableBandwidthDownload = value;
                }
            }
            get
            {
                var runner = new TypeSafeThreadSwitcher<bool>(GuiSwitcher);
                if (runner.SwitchRequired)
                {
                    return runner.run(() => { return EnableBandwidthDownload; });
                }
                else
                {
                    return _objGuiInterface.EnableBandwidthDownload;
                }
            }
        }

        /// <summary>
        /// The speed is passed to the form unchanged as a long number of bytes per second. No range
        /// or sign check is done at this layer, so 0 or a negative value reaches the form as given.
        /// </summary>
        public long BandwidthUploadSpeedInBytesPerSecond
        {
            set
            {
                var evtSwitcher = new TypeSafeAsyncThreadSwitcher<long>(GuiSwitcher);
                if (evtSwitcher.SwitchRequired)
                {
                    // The lambda sets this property again rather than the form, so a value such as
                    // 1048576 arrives on the far side and only there is written to the form.
                    evtSwitcher.runAsync(v => { BandwidthUploadSpeedInBytesPerSecond = v; }, value);
                }
                else
                {
                    _objGuiInterface.BandwidthUploadSpeedInBytesPerSecond = value;
                }
            }
            get
            {
                var runner = new TypeSafeThreadSwitcher<long>(GuiSwitcher);
                if (runner.SwitchRequired)
                {
                    return runner.run(() => { return BandwidthUploadSpeedInBytesPerSecond; });
                }
                else
                {
                    return _objGuiInterface.BandwidthUploadSpeedInBytesPerSecond;
                }
            }
        }

        /// <summary>
        /// As with the upload speed, this value is forwarded unchanged with no bounds check, and it
        /// is independent of the EnableBandwidthDownload flag.
        /// </summary>
        public long BandwidthDownloadSpeedInBytesPerSecond
        {
            set
            {
                var evtSwitcher = new TypeSafeAsyncThreadSwitcher<long>(GuiSwitcher);
                if (evtSwitcher.SwitchRequired)
                {
                    evtSwitcher.runAsync(v => { BandwidthDownloadSpeedInBytesPerSecond = v; }, value);
                }
                else
                {
                    _objGuiInterface.BandwidthDownloadSpeedInBytesPerSecond = value;
                }
            }
            get
            {
                var runner = new TypeSafeThreadSwitcher<long>(GuiSwitcher);
                if (runner.SwitchRequired)
                {
                    return runner.run(() => { return BandwidthDownloadSpeedInBytesPerSecond; });
                }
                else
                {
                    return _objGuiInterface.BandwidthDownloadSpeedInBytesPerSecond;
                }
            }
        }

        public bool AllowFolderSync
        {
            set
            {
                var evtSwitcher = new TypeSafeAsyncThreadSwitcher<bool>(GuiSwitcher);
                if (evtSwitcher.SwitchRequired)
                {
                    evtSwitcher.runAsync(v => { AllowFolderSync = v; }, value);
                }
                else
                {
                    _objGuiInterface.AllowFolderSync = value;
                }
            }
            get
            {
                var runner = new TypeSafeThreadSwitcher<bool>(GuiSwitcher);
                if (runner.SwitchRequired)
                {
                    return runner.run(() => { return AllowFolderSync; });
                }
                else
                {
                    return _objGuiInterface.AllowFolderSync;
                }
            }
        }

        /// <summary>
        /// This flag follows the same path; reading it back returns the form's state at the moment
        /// the re-entered getter runs.
        /// </summary>
        public bool MountForAllUsers
        {
            set
            {
                var evtSwitcher = new TypeSafeAsyncThreadSwitcher<bool>(GuiSwitcher);
                if (evtSwitcher.SwitchRequired)
                {
                    evtSwitcher.runAsync(v => { MountForAllUsers = v; }, value);
                }
                else
                {
                    _objGuiInterface.MountForAllUsers = value;
                }
            }
            get
            {
                var runner = new TypeSafeThreadSwitcher<bool>(GuiSwitcher);
                if (runner.SwitchRequired)
                {
                    return runner.run(() => { return MountForAllUsers; });
                }
                else
                {
                    return _objGuiInterface.MountForAllUsers;
                }
            }
        }

        #endregion

        #region Other Methods

        /// <summary>
        /// Passes the method group itself to run, so the switched call re-enters GetLanguage and
        /// returns the form's GUILanguage to the original caller.
        /// </summary>
        public GUILanguage GetLanguage()
        {
            var runner = new TypeSafeThreadSwitcher<GUILanguage>(GuiSwitcher);
            if (runner.SwitchRequired)
            {
                return runner.run(GetLanguage);
            }
            else
            {
                return _objGuiInterface.GetLanguage();
            }
        }

        /// <summary>
        /// pValue reaches the form only from the re-entered call where no switch is required; when
        /// a switch is needed, this call returns without a result.
        /// </summary>
        public void SetLanguage(GUILanguage pValue)
        {
            var evtSwitcher = new TypeSafeAsyncThreadSwitcher<GUILanguage>(GuiSwitcher);
            if (evtSwitcher.SwitchRequired)
            {
                evtSwitcher.runAsync(SetLanguage, pValue);
            }
            else
            {
                _objGuiInterface.SetLanguage(pValue);
            }
        }

        /// <summary>
        /// settings is forwarded as given, with no null check or copying at this layer. What
        /// happens on null is decided by the form's own SetFixedSettings.
        /// </summary>
        public void SetFixedSettings(DashboardFixedSettings settings)
        {
            var evtSwitcher = new TypeSafeAsyncThreadSwitcher<DashboardFixedSettings>(GuiSwitcher);
            if (evtSwitcher.SwitchRequired)
            {
                evtSwitcher.runAsync(SetFixedSettings, settings);
            }
            else
            {
                _objGuiInterface.SetFixedSettings(settings);
            }
        }
        #endregion
        #endregion
    }
}
