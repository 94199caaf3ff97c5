/*
 * Dashboard row for one account: its logon state, its trial details, whether to show a purchase
 * link, and a filtered view of the shared workspace list. The workspace list belongs to the
 * dashboard and is handed in by the caller. Any change to that list makes this account report its
 * own Workspaces as changed, so the UI filters again. CleanUp must be called when the account is
 * removed, to cut that link.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using BelnoZo.Presentation.Interfaces;

namespace BelnoZo.Presentation.WPF
{
    /// <summary>
    /// One account on the dashboard (written for the build from DashboardViewModel, its caller): logon state,
    /// trial data, and the account's own workspaces out of the dashboard's shared list.
    /// </summary>
    public class DashboardAccountViewModel : ViewModel
    {
        /// <summary>
        /// Not owned by this account; every account given the same collection filters its own
        /// workspaces out of it.
        /// </summary>
        private readonly ObservableCollection<DashboardWorkspaceViewModel> _ocAllWorkspaces;
        private GUILogonState _enmLogonStatus;
        private bool _blnTrialEnabled;
        private string _strTrialExpiryDate;
        private int _intTrialDaysRemaining;
        private bool _blnShowPurchaseLink;

        public DashboardAccountViewModel(string pEmail, ObservableCollection<DashboardWorkspaceViewModel> pWorkspaces, GUILogonState pLogonStatus,
            bool pTrialEnabled, string pTrialExpiryDate, int pTrialDaysRemaining, bool pShowPurchaseLink)
        {
            Email = pEmail;
            _ocAllWorkspaces = pWorkspaces;
            _enmLogonStatus = pLogonStatus;
            _blnTrialEnabled = pTrialEnabled;
            _strTrialExpiryDate = pTrialExpiryDate;
            _intTrialDaysRemaining = pTrialDaysRemaining;
            _blnShowPurchaseLink = pShowPurchaseLink;
            // The subscription lets the shared collection hold a reference to this object, so the
            // object stays alive and keeps raising notifications until CleanUp runs.
            _ocAllWorkspaces.CollectionChanged += Workspaces_CollectionChanged;
        }

        public string Email { get; }

        /// <summary>
        /// Filtered again on every read into a new list; owner and e-mail are compared
        /// case-insensitively, so an owner in upper case still matches the same address in lower
        /// case.
        /// </summary>
        public IEnumerable<DashboardWorkspaceViewModel> Workspaces =>
            _ocAllWorkspaces.Where(w => string.Equals(w.OwnerEmail, Email, System.StringComparison.OrdinalIgnoreCase)).ToList();

        public GUILogonState LogonStatus
        {
            get { return _enmLogonStatus; }
            set { _enmLogonStatus = value; onPropertyChanged("LogonStatus"); }
        }

        public bool TrialEnabled
        {
            get { return _blnTrialEnabled; }
            set { _blnTrialEnabled = value; onPropertyChanged("TrialEnabled"); }
        }

        public string TrialExpiryDate
        {
            get { return _strTrialExpiryDate; }
            set { _strTrialExpiryDate = value; onPropertyChanged("TrialExpiryDate"); }
        }

        public int TrialDaysRemaining
        {
            get { return _intTrialDaysRemaining; }
            set { _intTrialDaysRemaining = value; onPropertyChanged("TrialDaysRemaining"); }
        }

        public bool ShowPurchaseLink
        {
            get { return _blnShowPurchaseLink; }
            set { _blnShowPurchaseLink = value; onPropertyChanged("ShowPurchaseLink"); }
        }

        /// <summary>
        /// Stops following the shared workspace list; called when the account leaves the dashboard.
        /// </summary>
        public void CleanUp()
        {
            // Must use the same collection the constructor subscribed to; after this call, changes
            // to the shared list no longer refresh Workspaces.
            _ocAllWorkspaces.CollectionChanged -= Workspaces_CollectionChanged;
        }

        /// <summary>
        /// Any kind of change, including one to another account's workspace, raises Workspaces for
        /// this account.
        /// </summary>
        private void Workspaces_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            onPropertyChanged("Workspaces");
        }
    }
}
