/*
 * Shows the add-account wizard's last step and reads back the user's answers. Each setter stores
 * its value in a field and writes it to its control only when the outlet exists, so the presenter
 * may call setters before the nib loads. AwakeFromNib then fills the combo boxes and replays the
 * stored values. Getters read the controls, falling back to the stored value or a None answer. The
 * close button raises closeClicked.
 */
using System;
using System.Linq;
using AppKit;
using Foundation;
using BelnoZo.Presentation.Interfaces;
using BelnoZo.Presentation.Interfaces.Properties;

namespace BelnoZo.Presentation.macOS
{
	/// <summary>
	/// The add-account wizard's last step: a message for the account's status, the getting-started
	/// choice and the optional marketing questions (industry, business size, use, work location).
	/// </summary>
	public partial class FinishAddAccountWizardController : BaseWindowController, IFinishAddAccountWizard
	{
		/// <summary>
		/// Each array's order is the order its items are added to the combo box in AwakeFromNib.
		/// Selected maps a picked index back through the same array, so reordering one without the
		/// other returns the wrong answer.
		/// </summary>
		private static readonly GUIBusinessSize[] BusinessSizes = {
			GUIBusinessSize.FinishAddAccoutWizard_Marketing_Size_1, GUIBusinessSize.FinishAddAccoutWizard_Marketing_Size_2_5,
			GUIBusinessSize.FinishAddAccoutWizard_Marketing_Size_6_20, GUIBusinessSize.FinishAddAccoutWizard_Marketing_Size_21_200,
			GUIBusinessSize.FinishAddAccoutWizard_Marketing_Size_200Plus };
		private static readonly GUIBusinessUser[] UserTypes = { GUIBusinessUser.BusinessUser, GUIBusinessUser.Personal };
		private static readonly GUIWorkLocation[] WorkLocations = { GUIWorkLocation.Road, GUIWorkLocation.Office, GUIWorkLocation.Home, GUIWorkLocation.NotApplicable };

		private string _strMessage = string.Empty;
		private bool _blnShowGettingStarted;
		private bool _blnShowGettingStartedEnabled = true;
		private bool _blnShowMarketingQuestions;

		// Called when created from unmanaged code
		public FinishAddAccountWizardController (IntPtr handle) : base (handle)
		{
		}

		// Called when created directly from a XIB file
		[Export ("initWithCoder:")]
		public FinishAddAccountWizardController (NSCoder coder) : base (coder)
		{
		}

		public FinishAddAccountWizardController () : base ("FinishAddAccountWizard")
		{
		}

		public override void AwakeFromNib ()
		{
			// Business sizes are shown by their localized names. User types and work locations are
			// shown by their enum names.
			cbBusinessSize.Add (BusinessSizes.Select (s => (NSObject)new NSString (LocalizedStrings.getString (s.ToString ()))).ToArray ());
			cbUserType.Add (UserTypes.Select (s => (NSObject)new NSString (s.ToString ())).ToArray ());
			cbWorkLocation.Add (WorkLocations.Select (s => (NSObject)new NSString (s.ToString ())).ToArray ());
			// Replays values set before the outlets existed; until now those calls only updated
			// the fields.
			SetMessage (_strMessage);
			SetShowGettingStarted (_blnShowGettingStarted);
			SetShowGettingStartedEnabled (_blnShowGettingStartedEnabled);
			SetShowMarketingQuestions (_blnShowMarketingQuestions);
			base.AwakeFromNib ();
		}

		public new FinishAddAccountWizard Window {
			get { return (FinishAddAccountWizard)base.Window; }
		}

		#region IFinishAddAccountWizard
		public event ClickEventHandler closeClicked;

		public void SetMessage (string pMessage)
		{
			// A null message becomes empty, so the label is never given null.
			_strMessage = pMessage ?? string.Empty;
			if (lblMessage != null)
				lblMessage.StringValue = _strMessage;
		}

		/// <summary>
		/// Picks the message for a new, an invited or an existing account.
		/// </summary>
		public void SetAccountStatus (GUIAccountStatus pAccountStatus)
		{
			// Several statuses share each message. Any status not listed here, including future
			// ones, gets the existing-account message.
			switch (pAccountStatus) {
			case GUIAccountStatus.New:
			case GUIAccountStatus.AccountNew:
			case GUIAccountStatus.Create:
			case GUIAccountStatus.create:
				SetMessage (LocalizedStrings.getString ("FinishAddAccountWizard_txtNewMessage"));
				break;
			case GUIAccountStatus.Invited:
			case GUIAccountStatus.AccountInvited:
			case GUIAccountStatus.create_invited:
				SetMessage (LocalizedStrings.getString ("FinishAddAccountWizard_txtInvitedMessage"));
				break;
			default:
				SetMessage (LocalizedStrings.getString ("FinishAddAccountWizard_txtExistingMessage"));
				break;
			}
		}

		public void SetShowGettingStarted (bool pShowGettingStarted)
		{
			_blnShowGettingStarted = pShowGettingStarted;
			if (chkShowGettingStarted != null)
				chkShowGettingStarted.State = pShowGettingStarted ? NSCellStateValue.On : NSCellStateValue.Off;
		}

		public bool GetShowGettingStarted ()
		{
			// Before the nib loads there is no checkbox, so the last value passed to
			// SetShowGettingStarted is returned instead.
			return chkShowGettingStarted != null ? chkShowGettingStarted.State == NSCellStateValue.On : _blnShowGettingStarted;
		}

		public void SetShowGettingStartedEnabled (bool pValue)
		{
			_blnShowGettingStartedEnabled = pValue;
			if (chkShowGettingStarted != null)
				chkShowGettingStarted.Enabled = pValue;
		}

		public void SetShowMarketingQuestions (bool pValue)
		{
			_blnShowMarketingQuestions = pValue;
			if (vwMarketing != null)
				vwMarketing.Hidden = !pValue;
		}

		public string getIndustry ()
		{
			// With no text field yet, an empty industry is returned rather than null.
			return txtIndustry != null ? txtIndustry.StringValue : string.Empty;
		}

		public GUIBusinessSize getBusinessSize ()
		{
			return Selected (cbBusinessSize, BusinessSizes, GUIBusinessSize.None);
		}

		public GUIBusinessUser getUserType ()
		{
			return Selected (cbUserType, UserTypes, GUIBusinessUser.None);
		}

		public GUIWorkLocation getWorkLocation ()
		{
			return Selected (cbWorkLocation, WorkLocations, GUIWorkLocation.None);
		}
		#endregion

		/// <summary>
		/// The answer picked from a list, or pNone when nothing is picked.
		/// </summary>
		private static T Selected<T> (NSComboBox pList, T[] pValues, T pNone)
		{
			// A missing combo box counts as nothing picked (-1), as does SelectedIndex -1. For
			// example, picking the third business size gives index 2, which maps to Size_6_20. Any
			// index outside the array gives pNone.
			int iIndex = pList != null ? (int)pList.SelectedIndex : -1;
			return iIndex >= 0 && iIndex < pValues.Length ? pValues [iIndex] : pNone;
		}

		partial void btnCloseClicked (NSObject sender)
		{
			if (closeClicked != null)
				closeClicked ();
		}

		protected override void Dispose (bool disposing)
		{
			// Outlets are released only on an explicit Dispose, not when called from the
			// finalizer.
			if (disposing)
				ReleaseDesignerOutlets ();
			base.Dispose (disposing);
		}
	}
}
