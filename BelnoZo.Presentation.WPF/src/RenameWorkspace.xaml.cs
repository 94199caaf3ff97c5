/*
 * Hosts the rename-workspace dialog; the new and old fileserver labels and a validation status
 * live in a RenameWorkspaceViewModel set as data context. As the label text changes, the window
 * raises labelChanged so the subscriber can check the label and report back through
 * SetValidationStatus. The rename button sends the current label with renameClicked, and cancel
 * raises cancelClicked. The label box gets keyboard focus once the window has loaded.
 */
using System.Windows;
using BelnoZo.Presentation.Interfaces;

namespace BelnoZo.Presentation.WPF
{
	/// <summary>
	/// Interaction logic for RenameWorkspace.xaml
	/// </summary>
	public partial class RenameWorkspace : BaseWindow, IRenameWorkspace
	{
		private RenameWorkspaceViewModel _vwmRenameWorkspace;

		#region Erstellen

		public RenameWorkspace()
		{
			_vwmRenameWorkspace = new RenameWorkspaceViewModel();
			this.DataContext = _vwmRenameWorkspace;
            // Hooked before InitializeComponent; the handler runs only when the window has loaded,
            // when the text box exists.
            this.Loaded += new RoutedEventHandler(RenameWorkspace_Loaded);
			InitializeComponent();
		}

        private void RenameWorkspace_Loaded(object sender, RoutedEventArgs e)
        {
            // Lets the user type the new label straight away.
            this.txtWorkspaceLabel.Focus();
        }

		#endregion

		#region public event

		public event BelnoZo.Presentation.Interfaces.RenameWorkspaceOkClicked renameClicked;
		public event BelnoZo.Presentation.Interfaces.ClickEventHandler cancelClicked;
		public event BelnoZo.Presentation.Interfaces.LabelChangedEventHandler labelChanged;

		#endregion

		#region public methods

		public void SetFileserverLabel(string pValue)
		{
			_vwmRenameWorkspace.FileserverLabel = pValue;
		}
		
		public void SetOldFileserverLabel(string pValue)
		{
			_vwmRenameWorkspace.OldFileserverLabel = pValue;
		}

		public string GetFileserverLabel()
		{
			return _vwmRenameWorkspace.FileserverLabel;
		}

		public void SetValidationStatus(GUIValidationStatus pStatus)
		{
			_vwmRenameWorkspace.ValidationStatus = pStatus;
		}
		#endregion

		#region GUI Events

		private void btnRenameWorkspace_Click(object sender, RoutedEventArgs e)
		{
			// Sends the label as held in the view model, not read from the text box.
			if (renameClicked != null)
				renameClicked(_vwmRenameWorkspace.FileserverLabel);
		}

		private void btnCancel_Click(object sender, RoutedEventArgs e)
		{
			if (cancelClicked != null)
				cancelClicked();
		}


		#endregion

        
        private void txtWorkspaceLabel_TextChanged(object sender, System.Windows.Controls.TextChangedEventArgs e)
        {
            // Passes the view model's FileserverLabel, so what subscribers see depends on the
            // binding having already pushed the typed text into it.
            if (labelChanged != null)
                labelChanged(_vwmRenameWorkspace.FileserverLabel);
        }
	}
}
