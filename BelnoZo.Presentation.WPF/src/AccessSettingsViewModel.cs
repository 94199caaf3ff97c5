/*
 * Holds the users shown in the access settings window and five aggregate Toggle values, one per
 * permission, that act as select-all switches over the non-admin users. After an add, update or
 * remove, or a permission change on a non-admin user, the matching UpdateUsers method sets an
 * aggregate true only if no non-admin has that permission off. Setting a public Toggle property
 * works the other way and writes the value onto every non-admin user. SortedUsers views the same
 * list ordered by Status, and GetUsers turns it back into dictionaries keyed by e-mail.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Collections.Generic;
using System.Windows.Data;
using BelnoZo.Presentation;
using BelnoZo.Presentation.Interfaces;
using System.ComponentModel;

namespace BelnoZo.Presentation.WPF
{
    public class AccessSettingsViewModel : ViewModel
    {
        private bool _blnEmailToFolder;
        /// <summary>
        /// Backing value of ToggleUsersReadOnly; the four _blnUsersAllow fields below do the same
        /// for their permissions.
        /// </summary>
        private bool _blnUsersReadOnly;
        private bool _blnUsersAllowE2F;
        private bool _blnUsersAllowInvite;
        private bool _blnUsersAllowFolderLink;
        private bool _blnUsersAllowWidget;
        /// <summary>
        /// These three Show flags start false until AccessSettings sets them through its setHide
        /// methods.
        /// </summary>
        private bool _blnShowEmail2FolderSettings;
        private bool _blnShowAllowInviteSettings;
        private bool _blnShowAllowWidgetSettings;
        private string _strFileserverLabel;
        private ObservableCollection<AccessSettingsUserViewModel> _ocAccessSettingsUserVMs;
        /// <summary>
        /// Sorted view over _ocAccessSettingsUserVMs, built once in the constructor.
        /// </summary>
        private ListCollectionView _sortedUserVMs;

        public AccessSettingsViewModel()
        {
            this._blnEmailToFolder = false;

            // The aggregates start true, which is also what the UpdateUsers methods compute for an
            // empty list, since no user is found with the permission off.
            this._blnUsersReadOnly = true;
            this._blnUsersAllowE2F = true;
            this._blnUsersAllowInvite = true;
            this._blnUsersAllowFolderLink = true;
            this._blnUsersAllowWidget = true;

            this._strFileserverLabel = string.Empty;

            this._ocAccessSettingsUserVMs = new ObservableCollection<AccessSettingsUserViewModel>();
            this._sortedUserVMs = new ListCollectionView(_ocAccessSettingsUserVMs);
            // Orders by the user's Status property, highest value first. UpdateUser wraps its
            // edits in EditItem and CommitEdit so the view can move an edited user to its new
            // place.
            _sortedUserVMs.SortDescriptions.Add(new SortDescription("Status", ListSortDirection.Descending));
        }

        public bool Email2Folder
        {
            get { return this._blnEmailToFolder; }
            set
            {
                if (this._blnEmailToFolder != value)
                {
                    this._blnEmailToFolder = value;
                    onPropertyChanged("Email2Folder");
                }
            }
        }
        public string FileserverLabel
        {
            get { return this._strFileserverLabel; }
            set
            {
                if (this._strFileserverLabel != value)
                {
                    this._strFileserverLabel = value;
                    onPropertyChanged("FileserverLabel");
                }
            }
        }

        public ObservableCollection<AccessSettingsUserViewModel> Users
        {
            get { return this._ocAccessSettingsUserVMs; }
            set
            {
                this._ocAccessSettingsUserVMs = value;
                onPropertyChanged("Users");
            }
        }

        public ListCollectionView SortedUsers
        {
            get { return _sortedUserVMs; }
            set
            {
                this._sortedUserVMs = value;
                onPropertyChanged("SortedUsers");
            }
        }

        /// <summary>
        /// Bound to the select-all switch for the column. Setting it stores the new aggregate and
        /// then writes the value onto every non-admin user; the equality check keeps a repeated
        /// value from rewriting the users. The other Toggle properties follow this pattern.
        /// </summary>
        public bool ToggleUsersReadOnly
        {
            get { return this.UsersReadOnly; }
            set
            {
                if (this.UsersReadOnly != value)
                {
                    this.UsersReadOnly = value;
                    this.SetUsersReadOnly(value);
                }
            }
        }

        /// <summary>
        /// Used by the recomputation: it updates the aggregate and notifies under the public name
        /// ToggleUsersReadOnly but leaves the users alone, so recomputing never overwrites a user's
        /// own choice. The other private Users properties follow this pattern.
        /// </summary>
        private bool UsersReadOnly
        {
            get { return this._blnUsersReadOnly; }
            set
            {
                if (this._blnUsersReadOnly != value)
                {
                    this._blnUsersReadOnly = value;
                    onPropertyChanged("ToggleUsersReadOnly");
                }
            }
        }

        public bool ToggleUsersAllowE2F
        {
            get { return this.UsersAllowE2F; }
            set
            {
                if (this.UsersAllowE2F != value)
                {
                    this.UsersAllowE2F = value;
                    this.SetUsersAllowE2F(value);
                }
            }
        }

        private bool UsersAllowE2F
        {
            get { return this._blnUsersAllowE2F; }
            set
            {
                if (this._blnUsersAllowE2F != value)
                {
                    this._blnUsersAllowE2F = value;
                    onPropertyChanged("ToggleUsersAllowE2F");
                }
            }
        }

        public bool ToggleUsersAllowInvite
        {
            get { return this.UsersAllowInvite; }
            set
            {
                if (this.UsersAllowInvite != value)
                {
                    this.UsersAllowInvite = value;
                    this.SetUsersAllowInvite(value);
                }
            }
        }

        private bool UsersAllowInvite
        {
            get { return this._blnUsersAllowInvite; }
            set
            {
                if (this._blnUsersAllowInvite != value)
                {
                    this._blnUsersAllowInvite = value;
                    onPropertyChanged("ToggleUsersAllowInvite");
                }
            }
        }

        public bool ToggleUsersAllowFolderLink
        {
            get { return this.UsersAllowFolderLink; }
            set
            {
                if (this.UsersAllowFolderLink != value)
                {
                    this.UsersAllowFolderLink = value;
                    this.SetUsersAllowFolderLink(value);
                }
            }
        }

        private bool UsersAllowFolderLink
        {
            get { return this._blnUsersAllowFolderLink; }
            set
            {
                if (this._blnUsersAllowFolderLink != value)
                {
                    this._blnUsersAllowFolderLink = value;
                    onPropertyChanged("ToggleUsersAllowFolderLink");
                }
            }
        }

        public bool ToggleUsersAllowWidget
        {
            get { return this.UsersAllowWidget; }
            set
            {
                if (this.UsersAllowWidget != value)
                {
                    this.UsersAllowWidget = value;
                    this.SetUsersAllowWidget(value);
                }
            }
        }

        private bool UsersAllowWidget
        {
            get { return this._blnUsersAllowWidget; }
            set
            {
                if (this._blnUsersAllowWidget != value)
                {
                    this._blnUsersAllowWidget = value;
                    onPropertyChanged("ToggleUsersAllowWidget");
                }
            }
        }

        public bool ShowAllowInviteSettings
        {
            get { return this._blnShowAllowInviteSettings; }
            set
            {
                if (this._blnShowAllowInviteSettings != value)
                {
                    this._blnShowAllowInviteSettings = value;
                    onPropertyChanged("ShowAllowInviteSettings");
                }
            }
        }

        public bool ShowAllowWidgetSettings
        {
            get { return this._blnShowAllowWidgetSettings; }
            set
            {
                if (this._blnShowAllowWidgetSettings != value)
                {
                    this._blnShowAllowWidgetSettings = value;
                    onPropertyChanged("ShowAllowWidgetSettings");
                }
            }
        }

        public bool ShowEmail2FolderSettings
        {
            get { return this._blnShowEmail2FolderSettings; }
            set
            {
                if (this._blnShowEmail2FolderSettings != value)
                {
                    this._blnShowEmail2FolderSettings = value;
                    onPropertyChanged("ShowEmail2FolderSettings");
                }
            }
        }

        /// <summary>
        /// All five keys AllowE2F, AllowFolderLink, AllowInvite, AllowWidget and ReadOnly must be
        /// in pAccessSettings, or the dictionary indexer throws KeyNotFoundException before the
        /// user is added.
        /// </summary>
        public void AddUser(string pEmail, string pName, GUIUserStatus pStatus, Dictionary<string, bool> pAccessSettings)
        {
            AccessSettingsUserViewModel userVm = new AccessSettingsUserViewModel();
            userVm.Email = pEmail;
            userVm.Name = pName;
            userVm.Status = pStatus;
            userVm.AllowE2F = pAccessSettings["AllowE2F"];
            userVm.AllowFolderLink = pAccessSettings["AllowFolderLink"];
            userVm.AllowInvite = pAccessSettings["AllowInvite"];
            userVm.AllowWidget = pAccessSettings["AllowWidget"];
            userVm.ReadOnly = pAccessSettings["ReadOnly"];
            // The subscription lets per-user edits feed back into the aggregate toggles through
            // userVM_PropertyChanged.
            userVm.PropertyChanged += new PropertyChangedEventHandler(userVM_PropertyChanged);
            _ocAccessSettingsUserVMs.Add(userVm);
            // All five aggregates are recomputed because the new user may be the first non-admin
            // with a permission off; for example, adding a member with AllowInvite false turns
            // ToggleUsersAllowInvite from true to false.
            UpdateUsersReadOnly();
            UpdateUsersAllowE2F();
            UpdateUsersAllowInvite();
            UpdateUsersAllowFolderLink();
            UpdateUsersAllowWidget();
        }

        void userVM_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            AccessSettingsUserViewModel senderVM = sender as AccessSettingsUserViewModel;
            // Changes on admin users are ignored because admins never count toward the aggregates.
            // Only the five permission names trigger a recomputation, and each reruns just its own
            // aggregate.
            if (senderVM != null && senderVM.Status != GUIUserStatus.ADMIN)
            {
                switch (e.PropertyName)
                {
                    case "ReadOnly":
                        UpdateUsersReadOnly();
                        break;
                    case "AllowE2F":
                        UpdateUsersAllowE2F();
                        break;
                    case "AllowInvite":
                        UpdateUsersAllowInvite();
                        break;
                    case "AllowFolderLink":
                        UpdateUsersAllowFolderLink();
                        break;
                    case "AllowWidget":
                        UpdateUsersAllowWidget();
                        break;
                }
            }
        }

        /// <summary>
        /// Gives true only if no non-admin user has the permission off. Example: an admin with
        /// AllowWidget false and two members with it true gives true; a member with it false gives
        /// false and ends the scan early. The four methods below repeat this for their own
        /// permission.
        /// </summary>
        private void UpdateUsersAllowWidget()
        {
            foreach (AccessSettingsUserViewModel user in _ocAccessSettingsUserVMs)
            {
                if (!user.AllowWidget && user.Status != GUIUserStatus.ADMIN)
                {
                    UsersAllowWidget = false;
                    return;
                }
            }
            UsersAllowWidget = true;
        }

        private void UpdateUsersAllowFolderLink()
        {
            foreach (AccessSettingsUserViewModel user in _ocAccessSettingsUserVMs)
            {
                if (!user.AllowFolderLink && user.Status != GUIUserStatus.ADMIN)
                {
                    UsersAllowFolderLink = false;
                    return;
                }
            }
            UsersAllowFolderLink = true;
        }

        private void UpdateUsersAllowInvite()
        {
            foreach (AccessSettingsUserViewModel user in _ocAccessSettingsUserVMs)
            {
                if (!user.AllowInvite && user.Status != GUIUserStatus.ADMIN)
                {
                    UsersAllowInvite = false;
                    return;
                }
            }
            UsersAllowInvite = true;
        }

        private void UpdateUsersAllowE2F()
        {
            foreach (AccessSettingsUserViewModel user in _ocAccessSettingsUserVMs)
            {
                if (!user.AllowE2F && user.Status != GUIUserStatus.ADMIN)
                {
                    UsersAllowE2F = false;
                    return;
                }
            }
            UsersAllowE2F = true;
        }

        private void UpdateUsersReadOnly()
        {
            foreach (AccessSettingsUserViewModel user in _ocAccessSettingsUserVMs)
            {
                if (!user.ReadOnly && user.Status != GUIUserStatus.ADMIN)
                {
                    UsersReadOnly = false;
                    return;
                }
            }
            UsersReadOnly = true;
        }

        /// <summary>
        /// The match ignores case through ToLower, so pEmail must not be null. Only the first match
        /// found scanning from the end is removed, and the aggregates are recomputed even when
        /// nothing matched.
        /// </summary>
        public void RemoveUser(string pEmail)
        {
            for (int i = _ocAccessSettingsUserVMs.Count - 1; i >= 0; i--)
            {
                if (_ocAccessSettingsUserVMs[i].Email.ToLower().Equals(pEmail.ToLower()))
                {
                    this._ocAccessSettingsUserVMs.RemoveAt(i);
                    break;
                }
            }
            UpdateUsersReadOnly();
            UpdateUsersAllowE2F();
            UpdateUsersAllowInvite();
            UpdateUsersAllowFolderLink();
            UpdateUsersAllowWidget();
        }

        public Dictionary<string, Dictionary<string, bool>> GetUsers()
        {
            // Keys are the stored e-mail strings as they are. Two addresses that differ only in
            // case become separate entries, while two identical addresses make Add throw
            // ArgumentException.
            Dictionary<string, Dictionary<string, bool>> users = new Dictionary<string, Dictionary<string, bool>>(_ocAccessSettingsUserVMs.Count);
            foreach (AccessSettingsUserViewModel user in _ocAccessSettingsUserVMs)
            {
                // Each inner dictionary holds the same five keys that AddUser and UpdateUser read,
                // so the result can be passed back into them.
                Dictionary<string, bool> settings = new Dictionary<string, bool>(5);
                settings.Add("AllowE2F", user.AllowE2F);
                settings.Add("AllowFolderLink", user.AllowFolderLink);
                settings.Add("AllowInvite", user.AllowInvite);
                settings.Add("AllowWidget", user.AllowWidget);
                settings.Add("ReadOnly", user.ReadOnly);
                users.Add(user.Email, settings);
            }
            return users;
        }

        public void UpdateUser(string pEmail, string pName, GUIUserStatus pStatus, Dictionary<string, bool> pAccessSettings)
        {
            foreach (AccessSettingsUserViewModel user in _ocAccessSettingsUserVMs)
            {
                // This is the same case-insensitive match as RemoveUser. Only the first matching
                // user is updated, and its Email is overwritten with pEmail, so the stored casing
                // follows the latest call.
                if (user.Email.ToLower().Equals(pEmail.ToLower()))
                {
                    // EditItem and CommitEdit bracket the changes so the sorted view can move the
                    // user, which matters when Status changes.
                    _sortedUserVMs.EditItem(user);
                    user.Email = pEmail;
                    user.Name = pName;
                    user.Status = pStatus;
                    user.AllowE2F = pAccessSettings["AllowE2F"];
                    user.AllowFolderLink = pAccessSettings["AllowFolderLink"];
                    user.AllowInvite = pAccessSettings["AllowInvite"];
                    user.AllowWidget = pAccessSettings["AllowWidget"];
                    user.ReadOnly = pAccessSettings["ReadOnly"];
                    _sortedUserVMs.CommitEdit();
                    break;
                }
            }
            // Recomputed every time, because the update may move a user to or from ADMIN, which
            // changes who counts, or may change a permission.
            UpdateUsersReadOnly();
            UpdateUsersAllowE2F();
            UpdateUsersAllowInvite();
            UpdateUsersAllowFolderLink();
            UpdateUsersAllowWidget();
        }

        /// <summary>
        /// Called by ToggleUsersReadOnly after the aggregate is already set; admins keep their own
        /// value. Each assignment may raise the user's PropertyChanged and so rerun
        /// UpdateUsersReadOnly partway through the loop.
        /// </summary>
        internal void SetUsersReadOnly(bool value)
        {
            foreach (AccessSettingsUserViewModel user in _ocAccessSettingsUserVMs)
            {
                if (user.Status != GUIUserStatus.ADMIN)
                {
                    user.ReadOnly = value;
                }
            }
        }

        /// <summary>
        /// Same pattern as SetUsersReadOnly, for AllowE2F; the three methods below do the same for
        /// AllowInvite, AllowFolderLink and AllowWidget.
        /// </summary>
        internal void SetUsersAllowE2F(bool value)
        {
            foreach (AccessSettingsUserViewModel user in _ocAccessSettingsUserVMs)
            {
                if (user.Status != GUIUserStatus.ADMIN)
                {
                    user.AllowE2F = value;
                }
            }
        }

        internal void SetUsersAllowInvite(bool value)
        {
            foreach (AccessSettingsUserViewModel user in _ocAccessSettingsUserVMs)
            {
                if (user.Status != GUIUserStatus.ADMIN)
                {
                    user.AllowInvite = value;
                }
            }
        }

        internal void SetUsersAllowFolderLink(bool value)
        {
            foreach (AccessSettingsUserViewModel user in _ocAccessSettingsUserVMs)
            {
                if (user.Status != GUIUserStatus.ADMIN)
                {
                    user.AllowFolderLink = value;
                }
            }
        }

        /// <summary>
        /// Writes AllowWidget onto every non-admin user on behalf of ToggleUsersAllowWidget.
        /// </summary>
        internal void SetUsersAllowWidget(bool value)
        {
            foreach (AccessSettingsUserViewModel user in _ocAccessSettingsUserVMs)
            {
                if (user.Status != GUIUserStatus.ADMIN)
                {
                    user.AllowWidget = value;
                }
            }
        }
    }
}
