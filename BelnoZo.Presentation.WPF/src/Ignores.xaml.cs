/*
 * Displays and edits one workspace's ignore patterns while the listener keeps the real list. The
 * window only shows the dictionary it is handed and raises events for add, delete and active-state
 * changes. Selecting a row copies its pattern into the text field, and Add and Delete act on
 * whatever that field holds, whether it was typed, selected or browsed. setQuickIgnores reads the
 * stored workspace label when it builds the rows, so setWorkspaceLabel has to come first for the
 * rows to carry it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using BelnoZo.Presentation.Interfaces;

namespace BelnoZo.Presentation.WPF
{
    /// <summary>
    /// Manages a workspace's ignore patterns (068 IgnoresController): one check box per pattern (its active
    /// state), and a pattern field that Add, Delete and Browse work on. A file picked below the workspace
    /// becomes a path relative to it; one picked elsewhere gives its file name.
    /// </summary>
    public partial class Ignores : BaseWindow, IIgnores
    {
        /// <summary>
        /// Stays empty until setWorkspaceLabel is called; rows built before then hold the empty
        /// label.
        /// </summary>
        private string _strWorkspaceLabel = string.Empty;
        /// <summary>
        /// Never null, because setInitialBrowsePath maps null to empty. While it is empty, Browse
        /// yields only the file name.
        /// </summary>
        private string _strBrowsePath = string.Empty;

        public Ignores()
        {
            InitializeComponent();
        }

        public event ClickEventHandler okClicked;
        public event ClickEventHandler cancelClicked;
        public event genericEventHandler<string> addQuickIgnoreClicked;
        public event genericEventHandler<string> deleteQuickIgnoreClicked;
        public event genericEventHandler<string, bool> quickIgnoreStatusChanged;

        public void setQuickIgnores(Dictionary<string, bool> pValue)
        {
            // Each call replaces ItemsSource with a fresh list of rows taken from the dictionary
            // as it is now; the last constructor argument is null.
            lbxQuickIgnores.ItemsSource = pValue.Select(kvp => new DashboardIgnoreFileViewModel(kvp.Key, kvp.Value, _strWorkspaceLabel, null)).ToList();
        }

        public void setWorkspaceLabel(string pValue)
        {
            // Only rows built by later setQuickIgnores calls pick up the new label; rows already
            // shown keep the old one.
            _strWorkspaceLabel = pValue;
            lblWorkspace.Text = pValue;
        }

        public void setInitialBrowsePath(string pValue)
        {
            _strBrowsePath = pValue ?? string.Empty;
        }

        public void setQuickIgnore(string pValue)
        {
            txtQuickIgnore.Text = pValue;
        }

        private void chkQuickIgnore_Click(object sender, RoutedEventArgs e)
        {
            // The check box lives in a row template, so its DataContext is that row's view model.
            // The event hands on the row's pattern and its Active value as read at click time.
            DashboardIgnoreFileViewModel objIgnore = (DashboardIgnoreFileViewModel)((CheckBox)sender).DataContext;
            quickIgnoreStatusChanged?.Invoke(objIgnore.Ignore, objIgnore.Active);
        }

        private void lbxQuickIgnores_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The type test skips a cleared selection (null), so the field keeps its text.
            if (lbxQuickIgnores.SelectedItem is DashboardIgnoreFileViewModel objIgnore)
                txtQuickIgnore.Text = objIgnore.Ignore;
        }

        private void btnBrowse_Click(object sender, RoutedEventArgs e)
        {
            // If the dialog is cancelled, the pattern field stays as it was.
            var dlgBrowse = new Microsoft.Win32.OpenFileDialog { InitialDirectory = _strBrowsePath };
            if (dlgBrowse.ShowDialog(this) != true)
                return;
            string strPattern = dlgBrowse.FileName;
            // Example: with browse path C:\Work, picking c:\work\bin\a.dll gives "bin\a.dll" (the
            // prefix test ignores case), while picking D:\x\a.dll gives "a.dll".
            strPattern = _strBrowsePath.Length > 0 && strPattern.StartsWith(_strBrowsePath, StringComparison.OrdinalIgnoreCase)
                ? strPattern.Substring(_strBrowsePath.Length).TrimStart(Path.DirectorySeparatorChar)
                : Path.GetFileName(strPattern);
            txtQuickIgnore.Text = strPattern;
        }

        private void btnAdd_Click(object sender, RoutedEventArgs e)
        {
            // An empty field raises nothing; text made only of spaces still goes out.
            if (!string.IsNullOrEmpty(txtQuickIgnore.Text))
                addQuickIgnoreClicked?.Invoke(txtQuickIgnore.Text);
        }

        private void btnDelete_Click(object sender, RoutedEventArgs e)
        {
            if (string.IsNullOrEmpty(txtQuickIgnore.Text))
                return;
            deleteQuickIgnoreClicked?.Invoke(txtQuickIgnore.Text);
            // The field is cleared after raising the event; updating the list is left to the
            // listener, through setQuickIgnores.
            txtQuickIgnore.Text = string.Empty;
        }

        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            okClicked?.Invoke();
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            cancelClicked?.Invoke();
        }
    }
}
