/*
 * Shows a lock's details through setters that write straight into labels and a check box, and
 * reports the user's choice through three parameterless events. It keeps no fields of its own, so
 * what it shows is whatever was set last, and calling the setters in any order gives the same
 * result.
 */
using System.Windows;
using BelnoZo.Presentation.Interfaces;

namespace BelnoZo.Presentation.WPF
{
    /// <summary>
    /// Shows a lock and releases it from the Explorer menu (068 UnlockItemController).
    /// </summary>
    public partial class UnlockItem : BaseWindow, IUnlockItem
    {
        public UnlockItem()
        {
            InitializeComponent();
        }

        public event ClickEventHandler UnlockClicked;
        public event ClickEventHandler CancelClicked;
        public event ClickEventHandler WhatIsLockingInfoClicked;

        public void SetAutoUnlock(bool unlock)
        {
            // Only preset here; nothing in this class reads the check box back, so its later state
            // has to be read elsewhere.
            chkAutoUnlock.IsChecked = unlock;
        }

        public void SetHeaderName(string headerPath)
        {
            // Both header setters take a parameter called headerPath; this one fills lblName,
            // SetHeaderPath fills lblPath.
            lblName.Text = headerPath;
        }

        public void SetHeaderPath(string headerPath)
        {
            lblPath.Text = headerPath;
        }

        public void SetLockOwner(string ownner)
        {
            lblLockOwner.Text = ownner;
        }

        public void SetLockLocation(string location)
        {
            lblLockLocation.Text = location;
        }

        public void SetExpirationDate(string date)
        {
            lblExpirationDate.Text = date;
        }

        public void SetIsFile(bool value)
        {
            // true gives the file wording and false the folder wording; there is no other case.
            lblAction.Text = value ? "Unlock this file" : "Unlock this folder";
        }

        private void btnUnlock_Click(object sender, RoutedEventArgs e)
        {
            UnlockClicked?.Invoke();
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            CancelClicked?.Invoke();
        }

        private void lnkWhatIsLocking_Click(object sender, RoutedEventArgs e)
        {
            // The link only raises the event; showing any explanation is left to the subscriber.
            WhatIsLockingInfoClicked?.Invoke();
        }
    }
}
