/*
 * Runs the contact-import window, where the user picks a CSV file that is then reported through
 * IImportContacts. Browse opens a modal open panel limited to csv files and stores the chosen path
 * in the bound csvpath property. Import and Cancel only raise events, and the presenter then reads
 * the choice through ImportCSV and GetCSVPath.
 */
using AppKit;
using Foundation;
using System;
using BelnoZo.Presentation.Interfaces;

namespace BelnoZo.Presentation.macOS
{
	[Register ("ImportContactsController")]
	public class ImportContactsController : BaseWindowController, IImportContacts
	{
        #region Constructors

        private NSString _strCSVPath = new NSString();

        // Called when created from unmanaged code
        public ImportContactsController (IntPtr handle) : base (handle)
		{
		}
	
		// Called when created directly from a XIB file
		[Export ("initWithCoder:")]
		public ImportContactsController (NSCoder coder) : base (coder)
		{
        }

        // Call to load from the XIB/NIB file
        public ImportContactsController() : base("ImportContacts")
        {
        }

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();
        }

        [Action("btnBrowseClicked:")]
        private void btnBrowseClicked(NSObject sender)
        {
            NSOpenPanel panel = NSOpenPanel.OpenPanel;
            // Limits the selectable files to the csv extension; RunModal blocks until the panel
            // closes, and any result other than OK leaves the current path unchanged.
            panel.AllowedFileTypes = new string[] { "csv" };
            if (panel.RunModal() == ((int)NSPanelButtonType.Ok))
            {
                // Goes through the setter, so the bound path field updates and the previous
                // NSString is disposed.
                CSVPath = new NSString(panel.Filename);
            }
        }

        [Action("btnCancelClicked:")]
        private void btnCancelClicked(NSObject sender)
        {
            // Each action raises its event only when a handler is subscribed.
            if (this.cancelClicked != null)
                this.cancelClicked();
        }

        [Action("btnImportClicked:")]
        private void btnImportClicked(NSObject sender)
        {
            if (this.importClicked != null)
                this.importClicked();
        }
        #endregion

        //strongly typed window accessor
        public new ImportContacts Window
        {
            get { return (ImportContacts)base.Window; }
        }

        #region IForm Methodes

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Disposes the path string before the base controller is disposed.
                this.SafeDispose(this._strCSVPath);

                this.ReleaseDesignerOutlets();
            }
            

			base.Dispose (disposing);
		}

		#endregion

        public event BelnoZo.Presentation.Interfaces.ClickEventHandler importClicked;
        public event BelnoZo.Presentation.Interfaces.ClickEventHandler cancelClicked;

        // This window offers the CSV import only: no Outlook, Outlook Express or Gmail source, so no Gmail
        // credentials; the CSV import is chosen once a file has been picked.
        public bool ImportOutlook() { return false; }
        public bool ImportOutlookExpress() { return false; }
        public bool ImportGmail() { return false; }
        public bool ImportCSV() { return !string.IsNullOrEmpty(GetCSVPath()); }
        public string GetGmailUserName() { return null; }
        public string GetGmailPassword() { return null; }

        public string GetCSVPath()
        {
            return this.CSVPath;
        }

        [Export("csvpath")]
        public NSString CSVPath
        {
            get
            {
                return this._strCSVPath;
            }
            [Export("setCsvpath:")]
            set
            {
                // Skips an assignment of the same instance, which would otherwise dispose the
                // value being stored.
                if (value != this._strCSVPath)
                {
                    this.WillChangeValue("csvpath");
                    if (this._strCSVPath != null)
                        this._strCSVPath.Dispose();
                    this._strCSVPath = value;
                    this.DidChangeValue("csvpath");
                }
            }
        }

		void ReleaseDesignerOutlets ()
		{
		}
	}
}
