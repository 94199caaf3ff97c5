/*
 * A WPF window serves a create-directory form to its caller through ICreateDirectory and keeps all
 * of its state in a CreateDirectoryViewModel, which it sets as its DataContext. The properties
 * read and write the view model directly. The Create command and any change to NewVaultLabel are
 * passed on as the createClicked and vaultLabelChanged events. The window drops its view-model
 * subscription when it closes.
 */
using BelnoZo.Presentation.Interfaces;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace BelnoZo.Presentation.WPF
{
    /// <summary>
    /// Interaction logic for CreateDirectory.xaml
    /// </summary>
    public partial class CreateDirectory : BaseWindow, ICreateDirectory
    {
        CreateDirectoryViewModel _vm;

        public CreateDirectory() {
            _vm = new CreateDirectoryViewModel();
            // The command raises createClicked only when a handler is attached; with none, a click
            // does nothing.
            _vm.Create = new RelayCommand(_ => { createClicked?.Invoke(); });
            _vm.PropertyChanged += _vm_PropertyChanged;
            InitializeComponent(); 
            this.DataContext = _vm;
        }

        private void _vm_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e) {
            // Only NewVaultLabel changes are forwarded, and the name must match exactly; changes
            // to any other property are ignored.
            if (e.PropertyName == "NewVaultLabel") {
                vaultLabelChanged?.Invoke();
            }
        }

        public event ClickEventHandler createClicked;
        public event ChangedEventHandler vaultLabelChanged;

        protected override void OnClosed(EventArgs e) {
            // Detaching here stops the view model from raising vaultLabelChanged after the window
            // has closed.
            _vm.PropertyChanged -= _vm_PropertyChanged;
            base.OnClosed(e);
        }

        /// <summary>
        /// Items are appended without clearing, so two calls with ["a"] leave "a" listed twice; a
        /// null sequence throws in the foreach.
        /// </summary>
        public void SetLoggedOnEmails(IEnumerable<string> emails) {
            foreach (var item in emails) {
                _vm.LoggedOnEmails.Add(item);
            }
        }

        public void SetAvailableVaults(IEnumerable<string> labels) {
            foreach (var item in labels) {
                _vm.AvailableVaults.Add(item);
            }
        }

        public string AccountEmail {
            get { return _vm.AccountEmail; }
            set { _vm.AccountEmail = value; }
        }

        public string NewVaultLabel {
            get { return _vm.NewVaultLabel; }
            set { _vm.NewVaultLabel = value; }
        }

        public bool UseExisting {
            get { return _vm.UseExisting; }
            set { _vm.UseExisting = value; }
        }

        public string VaultLabel {
            get { return _vm.VaultLabel; }
            set { _vm.VaultLabel = value; }
        }

        public string VaultName {
            get { return _vm.VaultName; }
            set { _vm.VaultName = value; }
        }

        public GUIValidationStatus ValidationStatus {
            get { return _vm.ValidationStatus; }
            set { _vm.ValidationStatus = value; }
        }

        public string DirectoryPath {
            get {
                return _vm.DirectoryPath;
            }

            set {
                _vm.DirectoryPath = value;
            }
        }

        /// <summary>
        /// The interface's AllowWorkspaceCreation maps onto the view model's AllowVaultCreation.
        /// </summary>
        public bool AllowWorkspaceCreation {
            get { return _vm.AllowVaultCreation; }
            set { _vm.AllowVaultCreation = value; }
        }

        void IForm.Close() {
            this.Close();
        }

        void IForm.Show() {
            this.Show();
        }
    }
}
