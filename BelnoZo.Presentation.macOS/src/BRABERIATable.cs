using System;
using AppKit;
using CoreGraphics;
using Foundation;

namespace BelnoZo.Presentation.macOS
{
	/// <summary>
	/// Table view that draws no selection highlight.
	/// </summary>
	[Register("BRABERIATable")]
	public class BRABERIATable : NSTableView
	{
		public BRABERIATable()
		{
		}

		public BRABERIATable(IntPtr native_object) : base(native_object)
		{
		}

		public BRABERIATable(NSCoder coder) : base(coder)
		{
		}

		/// <summary>
		/// This overrided method disables the cell's hightlight effect when it is selected.
		/// </summary>
		[Export("highlightSelectionInClipRect:")]
		public override void HighlightSelection(CGRect pClipRect)
		{
		}
	}
}
