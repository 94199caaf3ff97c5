using Foundation;
using AppKit;
using System;
using BelnoZo.Presentation.Interfaces;

namespace BelnoZo.Presentation.macOS
{
	[Register ("RebootRequiredController")]
	public class RebootRequiredController : BaseWindowController, IRebootRequired
	{
		#region Constructors

		// Called when created from unmanaged code
		public RebootRequiredController (IntPtr handle) : base (handle)
		{
		}

		// Called when created directly from a XIB file
		[Export ("initWithCoder:")]
		public RebootRequiredController (NSCoder coder) : base (coder)
		{
		}

		public RebootRequiredController() : base("RebootRequired")
		{
		}
		
		public override void AwakeFromNib()
		{
			base.AwakeFromNib();
		}
		#endregion

		#region Override

		public event ClickEventHandler rebootClicked;
		public event ClickEventHandler quitClicked;
		#endregion

		#region Overrides
		protected override void Dispose(bool disposing)
		{
			base.Dispose(disposing);
		}
		#endregion

		public new RebootRequired Window {
			get { return (RebootRequired)base.Window; }
		}

		#region Actions

		[Action ("btnQuitClicked:")]
		void QuitClicked (NSObject sender)
		{
			if (null != quitClicked)
				quitClicked();
		}

		[Action ("btnRebootClicked:")]
		void RebootClicked (NSObject sender)
		{
			if (null != rebootClicked)
				rebootClicked ();
		}
		#endregion

		#region Releasing designer outlets
		void ReleaseDesignerOutlets ()
		{
		}
		#endregion
	}
}
