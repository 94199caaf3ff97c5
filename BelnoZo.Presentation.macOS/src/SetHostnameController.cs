using System;
using System.Collections.Generic;
using AppKit;
using Foundation;
using BelnoZo.Branding;
using BelnoZo.Presentation.Interfaces;

namespace BelnoZo.Presentation.macOS
{
	/// <summary>
	/// Asks the server's host name, or its country when the brand's server serves several. Values set
	/// before the nib is loaded are shown when it is.
	/// </summary>
	public partial class SetHostnameController : BaseWindowController, ISetHostname
	{
		private List<Country> _lstCountries = new List<Country> ();
		private bool _blnCountrySelection;
		private string _strHostname = string.Empty;
		private GUIValidationStatus _objValidationStatus = GUIValidationStatus.Neutral;

		// Called when created from unmanaged code
		public SetHostnameController (IntPtr handle) : base (handle)
		{
		}

		// Called when created directly from a XIB file
		[Export ("initWithCoder:")]
		public SetHostnameController (NSCoder coder) : base (coder)
		{
		}

		public SetHostnameController () : base ("SetHostname")
		{
		}

		public override void AwakeFromNib ()
		{
			txtHostname.StringValue = _strHostname;
			SetAvailableCountries (_lstCountries);
			EnableCountrySelection (_blnCountrySelection);
			SetValidationStatus (_objValidationStatus);
			base.AwakeFromNib ();
		}

		public new SetHostname Window {
			get { return (SetHostname)base.Window; }
		}

		#region ISetHostname
		public event EventHandler<HostnameEvenArgs> SetHostnameClicked;
		public event EventHandler<CountryEvenArgs> SetCounrtryClicked;

		public void EnableCountrySelection (bool value)
		{
			_blnCountrySelection = value;
			if (cbCountries != null)
				cbCountries.Hidden = !value;
		}

		public void SetAvailableCountries (List<Country> countries)
		{
			_lstCountries = countries ?? new List<Country> ();
			if (cbCountries == null)
				return;
			cbCountries.RemoveAll ();
			foreach (Country objCountry in _lstCountries)
				cbCountries.Add (new NSString (objCountry.CountryName));
		}

		public void SetDefaultHostName (string hostname)
		{
			_strHostname = hostname ?? string.Empty;
			if (txtHostname != null)
				txtHostname.StringValue = _strHostname;
		}

		public void SetValidationStatus (GUIValidationStatus eValidStatus)
		{
			_objValidationStatus = eValidStatus;
			prgBusy.ShowValidationStatus (imgValid, imgInValid, eValidStatus);
		}
		#endregion

		partial void btnOKClicked (NSObject sender)
		{
			if (SetHostnameClicked != null)
				SetHostnameClicked (this, new HostnameEvenArgs (txtHostname.StringValue.Trim ()));
		}

		/// <summary>
		/// Sent when a country is picked from the list; typed text that names no country is not sent.
		/// </summary>
		partial void cbCountriesClicked (NSObject sender)
		{
			int iIndex = (int)cbCountries.SelectedIndex;
			if (SetCounrtryClicked != null && iIndex >= 0 && iIndex < _lstCountries.Count)
				SetCounrtryClicked (this, new CountryEvenArgs (_lstCountries [iIndex]));
		}

		protected override void Dispose (bool disposing)
		{
			if (disposing)
				ReleaseDesignerOutlets ();
			base.Dispose (disposing);
		}
	}
}
