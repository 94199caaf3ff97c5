using System;
using Foundation;
using BelnoZo.Presentation.Interfaces.Properties;
using BelnoZo.Presentation.Interfaces;

namespace BelnoZo.Presentation.macOS
{
	/// <summary>
	/// Per-row view model; the exported properties are bound in the nib, and Import changes are
	/// passed on through ImportChanged.
	/// </summary>
	[Register ("ActivateWorkspacesWorkspaceViewModel")]
	public class ActivateWorkspacesWorkspaceViewModel : NSObject
	{
		#region events

		public event genericEventHandler ImportChanged;
		#endregion

		#region properties

		/// <summary>
		/// _strLabel
		/// </summary>
		string _strLabel;

		/// <summary>
		/// Gets or sets the label.
		/// </summary>
		/// <value>The label.</value>
		public string Label { 
			get
			{
				return _strLabel;
			}
			set
			{
				_strLabel = value;
				// Label and Message both rebuild the combined text; when it is rebuilt after only
				// one of them is set, the other is still empty.
				UpdateLabelAndMessage ();
			} 
		}

		/// <summary>
		/// _strMessage
		/// </summary>
		string _strMessage;

		/// <summary>
		/// Gets or sets the message.
		/// </summary>
		/// <value>The message.</value>
		public string Message	 
		{ 
			get
			{
				return _strMessage;
			}
			set
			{
				_strMessage = value;
				UpdateLabelAndMessage ();
			} 
		}

		/// <summary>
		/// Updates the LabelAndMessage property
		/// </summary>
		public void UpdateLabelAndMessage()
		{
			if (string.IsNullOrEmpty (Message)) {
				LabelAndMessage = new NSString (Label);
			} else {
				// Example: label "Docs" and message "Ready" display as "Docs - Ready"; with no
				// message, only the label is shown.
				LabelAndMessage = new NSString (string.Format ("{0} - {1}", Label, Message));
			}
		}

		/// <summary>
		/// Notifies the GUI about value changes
		/// </summary>
		/// <value><c>true</c> if import; otherwise, <c>false</c>.</value>
		private bool _blnImport;

		[Export("import")]
		public bool Import { 
			get
			{
				return _blnImport; 
			} 
			set
			{
				// Unlike the other setters, this one notifies and raises ImportChanged even when
				// the value has not changed.
				WillChangeValue ("import");
				_blnImport = value;
				DidChangeValue ("import");

				// ImportCheckedChangedEvent
				if (ImportChanged != null) 
				{
					ImportChanged ();			
				}
			} 
		}

		/// <summary>
		/// LabelAndMessage property
		/// </summary>
		private NSString _strLabelAndMessage = new NSString();

		/// <summary>
		/// Notifies the GUI about changes to the LabelAndMessage
		/// </summary>
		/// <value>The label and message.</value>
		[Export("labelAndMessage")]
		public NSString LabelAndMessage 
		{ 
			get
			{
				return _strLabelAndMessage;
			}
			set 
			{
				// The replaced NSString is disposed, so callers must not keep using a string once
				// they have passed it in.
				if (value != _strLabelAndMessage) 
				{
					WillChangeValue ("labelAndMessage");

					// Dispose the exisisting string (if any)
					if (_strLabelAndMessage != null) 
					{
						_strLabelAndMessage.Dispose ();
					}
						
					_strLabelAndMessage = value;
					
					DidChangeValue ("labelAndMessage");
				}
			}
		}

		/// <summary>
		/// _strRequiredDiskSpace
		/// </summary>
		NSString _strRequiredDiskSpace = new NSString();

		/// <summary>
		/// Notifies the GUI about changes to the RequiredDiskSpace
		/// </summary>
		/// <value>The required disk space as string</value>
		[Export("requiredDiskSpace")]
		public NSString RequiredDiskSpace { 
			get
			{
				return _strRequiredDiskSpace;
			}
			set 
			{
				if (value != _strRequiredDiskSpace) 
				{
					WillChangeValue ("requiredDiskSpace");

					// Dispose the exisisting string (if any)
					if (_strRequiredDiskSpace != null) 
					{
						_strRequiredDiskSpace.Dispose ();
					}
						
					_strRequiredDiskSpace = value;
					
					DidChangeValue ("requiredDiskSpace");
				}
			}
		}

		/// <summary>
		/// _lngRequiredDiskSpace
		/// </summary>
		private long _lngRequiredDiskSpace = -1;

		/// <summary>
		/// Gets or sets the required disk space in bytes
		/// Note: if bytes equals -1 we display "Indefinit", if bytes equals -2 we display "Unknown"
		/// </summary>
		/// <value>The required disk space in bytes.</value>
		public long RequiredDiskSpaceInBytes
		{
			get 
			{
				return _lngRequiredDiskSpace;

			}
			set 
			{
				if (_lngRequiredDiskSpace != value) 
				{
					_lngRequiredDiskSpace = value;
					// The converter receives the raw value, including the -1 and -2 sentinels.
					RequiredDiskSpace = ByteToHumanReadableFormatConverter.Convert(value);
				}
			}
		}
		#endregion

		#region constructors
		/// <summary>
		/// Initializes a new instance of the
		/// <see cref="BelnoZo.Presentation.macOS.ActivateWorkspacesWorkspaceViewModel"/> class.
		/// </summary>
		public ActivateWorkspacesWorkspaceViewModel ()
		{
		
		}

		/// <summary>
		/// Initializes a new instance of the
		/// <see cref="BelnoZo.Presentation.macOS.ActivateWorkspacesWorkspaceViewModel"/> class.
		/// </summary>
		/// <param name="nativePointer">Native pointer.</param>
		public ActivateWorkspacesWorkspaceViewModel (IntPtr nativePointer) : base (nativePointer)
		{
		
		}

		/// <summary>
		/// Initializes a new instance of the 
		/// <see cref="BelnoZo.Presentation.macOS.ActivateWorkspacesWorkspaceViewModel"/> class.
		/// Additionally Sets Label, Import, Message and RequiredDiskSpace
		/// </summary>
		/// <param name="pLabel">P label.</param>
		/// <param name="pImport">If set to <c>true</c> p import.</param>
		/// <param name="pMessage">P message.</param>
		/// <param name="pRequiredDiskSpace">P required disk space.</param>
		public ActivateWorkspacesWorkspaceViewModel(NSString pLabel, bool pImport, GUIMessageCode pMessage, long pRequiredDiskSpace)
		{
			Label = pLabel;
			// ImportChanged has no subscriber yet here, so the constructor raises no
			// recalculation.
			Import = pImport;

			// The message code's name is the localization key; when the lookup returns empty,
			// Message stays unset.
			string strLocalizedMessage = LocalizedStrings.getString (pMessage.ToString());
			if (!string.IsNullOrEmpty (strLocalizedMessage)) 
			{
				Message = new NSString (strLocalizedMessage);
			}

			// Set last so the displayed size matches the final value.
			_lngRequiredDiskSpace = pRequiredDiskSpace;
			RequiredDiskSpace = ByteToHumanReadableFormatConverter.Convert(pRequiredDiskSpace);
		}
		#endregion

		#region destructors
		/// <summary>
		/// Releases all resource used by the
		/// <see cref="BelnoZo.Presentation.macOS.ActivateWorkspacesWorkspaceViewModel"/> object.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			// Dispose exisisting string (if any)
			if (_strLabelAndMessage != null) 
			{
				_strLabelAndMessage.Dispose ();
			}			

			// Dispose exisisting string (if any)
			if (_strRequiredDiskSpace != null) 
			{
				_strRequiredDiskSpace.Dispose ();
			}	

			base.Dispose (disposing);
		} 
		#endregion
	}
}
