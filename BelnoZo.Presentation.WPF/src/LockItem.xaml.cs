/*
 * Shows what is about to be locked and lets the user pick a lock duration from a dictionary keyed
 * by minutes. The buttons and link raise events with no data, so the chosen duration is read
 * through GetDuration.
 */
using System.Collections.Generic;
using System.Windows;
using BelnoZo.Presentation.Interfaces;

namespace BelnoZo.Presentation.WPF
{
    /// <summary>
    /// Locks a file or folder from the Explorer menu (068 LockItemController): the duration list holds the
    /// controller's intervals, keyed by minutes.
    /// </summary>
    public partial class LockItem : BaseWindow, ILockItem
    {
        public LockItem()
        {
            InitializeComponent();
        }

        public event ClickEventHandler LockClicked;
        public event ClickEventHandler CancelClicked;
        public event ClickEventHandler WhatIsLockingInfoClicked;

        public void SetHeaderName(string headerPath)
        {
            lblName.Text = headerPath;
        }

        public void SetHeaderPath(string headerPath)
        {
            lblPath.Text = headerPath;
        }

        public void SetIsFile(bool value)
        {
            // The action text is chosen from the flag: file or folder.
            lblAction.Text = value ? "Lock this file" : "Lock this folder";
        }

        public void SetTimeIntervals(Dictionary<int, string> intervals, int index)
        {
            // The dictionary is bound as it is. GetDuration casts SelectedValue to int, so the
            // combo has to expose the entry's key as its value.
            cboDuration.ItemsSource = intervals;
            // index is a position in the dictionary's enumeration order, not a key. For example,
            // with entries 15 and 60, index 1 selects 60, and -1 leaves nothing selected.
            cboDuration.SelectedIndex = index;
        }

        /// <summary>
        /// The chosen interval in minutes.
        /// </summary>
        public int GetDuration()
        {
            // With no selection there is no value to unbox.
            return (int)cboDuration.SelectedValue;
        }

        private void btnLock_Click(object sender, RoutedEventArgs e)
        {
            LockClicked?.Invoke();
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            CancelClicked?.Invoke();
        }

        private void lnkWhatIsLocking_Click(object sender, RoutedEventArgs e)
        {
            WhatIsLockingInfoClicked?.Invoke();
        }
    }
}
