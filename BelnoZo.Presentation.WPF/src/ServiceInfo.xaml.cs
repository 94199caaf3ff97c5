/*
 * Shows a text message in a window with an OK action. The text is kept in a ServiceInfoViewModel
 * bound as the DataContext, and OK is passed out through the OkClicked event.
 */
namespace BelnoZo.Presentation.WPF
{
    #region Usings directives

    using System.Windows;

    using BelnoZo.Presentation.Interfaces;

    #endregion

    public partial class ServiceInfo : BaseWindow, IServiceInfo
	{
		#region Attributs
        private ServiceInfoViewModel _vieModel;
		#endregion

		#region Constructeur
		public ServiceInfo()
		{
			this.InitializeComponent();

            this._vieModel = new ServiceInfoViewModel();
            this.DataContext = this._vieModel;
		}
		#endregion

		#region Methodes

		public void SetText(string text)
		{
            this._vieModel.TextString = text;
		}

		#region Evenements
		/// <summary>
		/// Raises OkClicked only if something has subscribed; the window does not close itself.
		/// </summary>
		private void btnOk_Click(object sender, RoutedEventArgs e)
		{
			if (OkClicked != null)
			{
				OkClicked();
			}
		}

        public event ClickEventHandler OkClicked;
		#endregion

		#endregion

		void IForm.Close()
		{
			base.Close();
		}

		void IForm.Show()
		{
			base.Show();
		}
	}
}
