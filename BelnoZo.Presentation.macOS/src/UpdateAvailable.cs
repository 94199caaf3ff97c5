using System;
using Logging;
using AppKit;
using Foundation;
using BelnoZo.Presentation.Interfaces;
using BelnoZo.Presentation.Interfaces.Properties;
using CoreGraphics;

namespace BelnoZo.Presentation.macOS
{

	// xcode integration requirement - extends NSWindow (specific for a window view from the xib)
	// Base class for program classes must have a constructor with the format below
	[Register ("UpdateAvailable")]
	public class UpdateAvailable : NSWindow
	{
		public UpdateAvailable (IntPtr handle) : base (handle) { }
		
		[Export ("initWithCoder:")]
		public UpdateAvailable (NSCoder coder) : base (coder) { }
		
		// Shared initialization code
		public override void AwakeFromNib () 
		{
			base.AwakeFromNib ();
		}		
	}

	// this controller class is attached to the updateAvailable window in the XIB. Its properties are pubilc so that it can be linked directly with
	// a generic offical dotnet WindowController (it appears that Xamarian does not create a subclass of NSWindowController in C#).
	//
	// It also handles the delegation of buttons events to methods in this controller. (I think) you can only delegate these events to a class
	// in the same xib file.
	//
	//
	[Register ("UpdateAvailableController")]
	public class UpdateAvailableController : BaseWindowController, IUpdateAvailable
	{
		private Logging.ILog log = Logging.LogManager.GetClassLogger(typeof(UpdateAvailableController));

		//instance variables
		private NSString _strWhyUpdate = new NSString ();
		
		// Constructors
		public UpdateAvailableController (IntPtr handle) : base (handle)
		{
		}
		[Export ("initWithCoder:")]
		public UpdateAvailableController (NSCoder coder) : base (coder)
		{
		}
		public UpdateAvailableController () : base ("UpdateAvailable") 
		{
		}
				
		// Shared initialization code
		public override void AwakeFromNib ()
		{
			base.AwakeFromNib ();
		}

		#region Event handling
		public event ClickEventHandler downloadClicked;
		public event ClickEventHandler continueClicked;
		public event ClickEventHandler whatsNewClicked;
		#endregion

		#region "Public functions"
		/// <summary>
		/// null clears the text. 0 or less gives only the reason. A positive count appends the
		/// deadline, for example 5 turns into the deadline line formatted with 5, under a blank
		/// line.
		/// </summary>
		public void setDaysRemaining (int? pValue)
		{
			if (pValue != null)
			{
				if (pValue > 0)
				{
					try
					{
						// String.Format throws when the localized text has a placeholder beyond
						// index 0. That is logged and the old text is left in place.
						WhyUpdate = new NSString (LocalizedStrings.UpdateAvailable_lblWhyInstall + Environment.NewLine + Environment.NewLine + 
							string.Format (LocalizedStrings.UpdateAvailable_lblDeadline, pValue));
					}
					catch (Exception e)
					{
						log.Error("Failed to set the reason why we need to update after setting Days Remaining: Ex" + e.Message);
					}
				}
				else
				{
					WhyUpdate = new NSString (LocalizedStrings.UpdateAvailable_lblWhyInstall);
				}
			}
			else
			{
				WhyUpdate = new NSString ();
			}

		}
		#endregion

		#region Properties
		public NSString WhyUpdate
		{
			[Export("whyupdate")]
			get
			{
				return _strWhyUpdate;
			}
			
			[Export("setWhyupdate:")] 
			set
			{
				// Reference comparison, so a new NSString with the same text still swaps the value
				// and disposes the old one.
				if (_strWhyUpdate != value) 
				{
					// Note that KVO change notifications are sent manually because the instance variable is directly changed.
					this.WillChangeValue("whyupdate");
					
					if (_strWhyUpdate != null)
					{
						// The old string is disposed once it is replaced, so callers must not keep
						// using a value they have already handed in.
						_strWhyUpdate.Dispose();
					}
					
					_strWhyUpdate = value;
					
					this.DidChangeValue("whyupdate");
					
				}
			}
		}

		// custom form declaration
		public new UpdateAvailable Window
		{
			get { return (UpdateAvailable) base.Window; }
		}
		#endregion

		protected override void Dispose (bool disposing)
		{
			if (disposing)
			{
				// Disposes the current reason text. Outlets are released only when disposing, not
				// from a finalizer.
				this.SafeDispose(_strWhyUpdate);
				
				ReleaseDesignerOutlets ();
			}

			base.Dispose (disposing);
		}

		#region UI events and bindings

		[Outlet] NSButton lnkWhatsNew { get; set; }

		[Action ("btnCloseClicked:")]
		void CloseClicked (NSObject sender)
		{
			// The Close button raises continueClicked. There is no separate close event.
			if (continueClicked != null)
			{
				continueClicked ();
			}
		}
		
		[Action ("btnDownloadClicked:")]
		void DownloadClicked (NSObject sender)
		{
			if (downloadClicked != null)
			{
				downloadClicked ();
			}
		}

		[Action ("lnkWhatsNewClicked:")]
		void WhatsNewClicked (NSObject sender)
		{
			if (whatsNewClicked != null)
			{
				whatsNewClicked ();
			}
		}

		//Release the designer outlets for the UI Objects.
		void ReleaseDesignerOutlets ()
		{
			if (lnkWhatsNew != null)
			{
				lnkWhatsNew.Dispose();
				lnkWhatsNew = null;
			}
		}
		#endregion
	}
	
}
