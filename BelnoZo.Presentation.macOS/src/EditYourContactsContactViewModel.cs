/*
 * Holds a contact's email and name as NSString values published to Objective-C key-value coding
 * under the keys "email" and "name", so bound controls follow every change. Each setter disposes
 * the string it replaces, and each getter swaps a null field for a new empty string, so readers
 * never receive null. Disposing the object releases both stored strings.
 */
using System;
using Foundation;

namespace BelnoZo.Presentation.macOS
{
	[Register("EditYourContactsContactViewModel")]
	public class EditYourContactsContactViewModel : NSObject
	{
		private NSString _strEmail = new NSString();
		private NSString _strName = new NSString();

		public EditYourContactsContactViewModel()
		{
		}

		public EditYourContactsContactViewModel(IntPtr nativePointer)
			: base(nativePointer)
		{
		}

		/// <summary>
		/// Stores the caller's strings as given; a null argument is turned into an empty string on
		/// the next read.
		/// </summary>
		public EditYourContactsContactViewModel(NSString pEmail, NSString pName)
		{
			this._strEmail = pEmail;
			this._strName = pName;
		}

		[Export("email")]
		public NSString Email
		{
			get
			{
				if (_strEmail == null)
				{
					_strEmail = new NSString();
				}
				return _strEmail;
			}

			[Export("setEmail:")]
			set
			{
				// Skipping an unchanged value keeps the live string from being disposed and then
				// stored again, and avoids a needless change notification.
				if (value != _strEmail)
				{
					// WillChangeValue and DidChangeValue must stay paired around the assignment so
					// key-value observers see the change.
					this.WillChangeValue("email");

					if (value != null)
					{
						if (_strEmail != null)
							_strEmail.Dispose();
						_strEmail = value;
					}
					else
					{
						if (_strEmail != null)
							_strEmail.Dispose();
						_strEmail = null;
					}

					this.DidChangeValue("email");
				}
			}
		}

		[Export("name")]
		public NSString Name
		{
			get
			{
				if (_strName == null)
				{
					_strName = new NSString();
				}
				return _strName;
			}

			[Export("setName:")]
			set
			{
				if (value != _strName)
				{
					this.WillChangeValue("name");

					if (value != null)
					{
						if (_strName != null)
							_strName.Dispose();
						_strName = value;
					}
					else
					{
						if (_strName != null)
							_strName.Dispose();
						_strName = null;
					}
					this.DidChangeValue("name");
				}
			}
		}

		#region Dispose Object

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				this.SafeDispose(_strEmail, _strName);
			}

			base.Dispose(disposing);
		}

		#endregion

	}
}
