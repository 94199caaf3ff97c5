/*
 * Forwards application-level events from the wrapped IApp to listeners through MainSwitcher, and
 * sends Shutdown to it through GuiSwitcher. The constructor subscribes five handlers. Each handler
 * re-runs itself via runAsync when the switcher reports a switch is required, and otherwise raises
 * the matching public event if anything listens. The exit handler detaches the started, exit,
 * encounteredException and openDashboard handlers before raising exit.
 */
using System;

using BelnoZo.Presentation.Interfaces;
using Threading;

namespace BelnoZo.Presentation.Invokers
{
    public class AppInvoker : BaseInvoker<IApp>, IApp
    {
        public AppInvoker(IApp pGuiInterface)
            : base(pGuiInterface)
        {
            _objGuiInterface.encounteredException += _objGuiInterface_encounteredException;
            _objGuiInterface.exit += _objGuiInterface_exit;
            _objGuiInterface.started += _objGuiInterface_started;            
            _objGuiInterface.openDashboard += _objGuiInterface_openDashboard;

            _objGuiInterface.servicesCalled += _objGuiInterface_servicesCalled;
        }

        #region Events
        public event startedEventHandler started;
        public event exitEventHandler exit;
        public event ClickEventHandler openDashboard;

        public event exceptionEventHandler encounteredException;
        public event genericEventHandler<string, string> servicesCalled;
        #endregion

        #region Events
        /// <summary>
        /// Same hand-off pattern as the wizard's handlers: when the switcher requires a switch,
        /// runAsync re-enters this method, which then raises started if it has a listener.
        /// </summary>
        void _objGuiInterface_started()
        {
            TypeSafeAsyncThreadSwitcher switcher = new TypeSafeAsyncThreadSwitcher(MainSwitcher);
            if (switcher.SwitchRequired)
            {
                switcher.runAsync(_objGuiInterface_started);
                return;
            }

            if (started != null)
            {
                started();
            }
        }

        void _objGuiInterface_openDashboard()
        {
            TypeSafeAsyncThreadSwitcher switcher = new TypeSafeAsyncThreadSwitcher(MainSwitcher);
            if (switcher.SwitchRequired)
            {
                switcher.runAsync(_objGuiInterface_openDashboard);
                return;
            }

            if (openDashboard != null)
            {
                openDashboard();
            }
        }

        /// <summary>
        /// Unsubscribing happens only on the re-entered pass, before exit is raised. By the time
        /// exit listeners run, this invoker has stopped receiving started, openDashboard, exit and
        /// encounteredException from the app.
        /// </summary>
        void _objGuiInterface_exit()
        {
            TypeSafeAsyncThreadSwitcher switcher = new TypeSafeAsyncThreadSwitcher(MainSwitcher);
            if (switcher.SwitchRequired)
            {
                switcher.runAsync(_objGuiInterface_exit);
                return;
            }

            _objGuiInterface.encounteredException -= _objGuiInterface_encounteredException;
            _objGuiInterface.exit -= _objGuiInterface_exit;
            _objGuiInterface.started -= _objGuiInterface_started;            
            _objGuiInterface.openDashboard -= _objGuiInterface_openDashboard;

            if (exit != null)
            {
                exit();
            }
        }

        /// <summary>
        /// The exception object crosses the switch as an argument and is re-raised unchanged.
        /// Nothing here catches, wraps or logs it.
        /// </summary>
        void _objGuiInterface_encounteredException(Exception pEx)
        {
            TypeSafeAsyncThreadSwitcher<Exception> switcher = new TypeSafeAsyncThreadSwitcher<Exception>(MainSwitcher);
            if (switcher.SwitchRequired)
            {
                switcher.runAsync(_objGuiInterface_encounteredException, pEx);
                return;
            }

            if (encounteredException != null)
            {
                encounteredException(pEx);
            }
        }

        /// <summary>
        /// Two values cross the switch together. runAsync receives pPath and pUserdata in that
        /// order, and the re-entered call raises servicesCalled with them in the same order.
        /// </summary>
        void _objGuiInterface_servicesCalled(string pPath, string pUserdata) {
            TypeSafeAsyncThreadSwitcher<string, string> switcher = new TypeSafeAsyncThreadSwitcher<string, string>(MainSwitcher);
            if (switcher.SwitchRequired) {
                switcher.runAsync(_objGuiInterface_servicesCalled, pPath, pUserdata);
                return;
            }

            if (servicesCalled != null) {
                servicesCalled(pPath, pUserdata);
            }
        }

        #endregion

        #region IApp Members

        /// <summary>
        /// Runs on the GuiSwitcher side like the wizard's setters. When a switch is required, it
        /// returns once the call has been handed to runAsync.
        /// </summary>
        public void Shutdown()
        {
            TypeSafeAsyncThreadSwitcher switcher = new TypeSafeAsyncThreadSwitcher(GuiSwitcher);
            if (switcher.SwitchRequired)
            {
                switcher.runAsync(Shutdown);
                return;
            }

            _objGuiInterface.Shutdown();
        }

        #endregion
    }
}
