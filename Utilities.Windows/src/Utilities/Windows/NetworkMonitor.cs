/*
 * Passes system network-address changes on to subscribers of networkChanged, with this monitor as
 * the sender. run subscribes to the static system event, and stop removes that subscription;
 * failures in either are reported through the error report manager. getInstance hands out one
 * shared instance that is created on first use.
 */
using System;
using System.Net.NetworkInformation;
using Utilities.Interfaces;
using DaldeNor;
using ErrorHandling;

namespace Utilities.Windows
{
    public class NetworkMonitor : INetworkMonitor
    {
        public event EventHandler networkChanged;

        private static NetworkMonitor _objNetWorkMonitor = null;

        private void INetworkMonitor()
        {
        }

        private void NetworkChange_NetworkAddressChanged(object sender, EventArgs e)
        {
            if (networkChanged != null)
                networkChanged(this, new EventArgs());
        }

        public INetworkMonitor getInstance()
        {
            if (_objNetWorkMonitor == null)
                _objNetWorkMonitor = new NetworkMonitor();

            return _objNetWorkMonitor;
        }

        public void stop()
        {
            //Don't do anything in case of failure. It's ok if it's not connected.
            try
            {
                // A new delegate still removes the one that run added, because delegates compare
                // equal by target and method.
                NetworkChange.NetworkAddressChanged -= new NetworkAddressChangedEventHandler(NetworkChange_NetworkAddressChanged);
            }
            catch (NullReferenceException)
            {
            }
            catch (System.Exception e)
            {
                Singleton<ErrorReportManager>.Instance.Report(LogCode.ApplicationError, "Failed to stop NetworkMonitor", e);
            }
        }

        public void run()
        {
            try
            {
                // Calling run twice subscribes twice, so each change then raises networkChanged
                // twice.
                NetworkChange.NetworkAddressChanged += new NetworkAddressChangedEventHandler(NetworkChange_NetworkAddressChanged);
            }
            catch (Exception e)
            {
                Singleton<ErrorReportManager>.Instance.Report(LogCode.ApplicationError, "Failed to start NetworkMonitor", e);
            }
        }
    }
}
