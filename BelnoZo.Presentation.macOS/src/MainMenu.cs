using Foundation;
using System;
using AppKit;
using CoreGraphics;

namespace BelnoZo.Presentation.macOS{
	/// <summary>
	/// Plain NSView used as the MainMenu controller's view. It has no behaviour of its own.
	/// </summary>
	[Register("MainMenu")]
	public class MainMenu : AppKit.NSView {
		// Called when created from unmanaged code
		public MainMenu(IntPtr handle) : base(handle){
			// Both construction paths share Initialize, so a XIB-loaded view and a native-created
			// view set up the same way.
			Initialize();
		}
		// Called when created directly from a XIB file
		[Export("initWithCoder:")]
		public MainMenu(Foundation.NSCoder coder) : base(coder){
			Initialize();
		}

		// Shared initialization code
		void Initialize () {
		}
	}
}
