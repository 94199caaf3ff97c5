/*
 * A WPF window that shows a scrolling activity log and passes its pause, resume and clear button
 * clicks to subscribers as events. The constructor creates an ActivityViewModel and sets it as the
 * DataContext before InitializeComponent runs. Pause and resume first set the view model's
 * IsPaused flag, then raise their events. Clear only raises its event, so the log text empties
 * only when ClearText is called.
 */
using System.Windows;
using System.Windows.Controls;
using BelnoZo.Presentation;
using BelnoZo.Presentation.Interfaces;

namespace BelnoZo.Presentation.WPF
{
    /// <summary>
    /// Interaction logic for Activity.xaml
    /// </summary>
    public partial class Activity : BaseWindow, IActivity, IForm
    {
        ActivityViewModel _vwmActivity;
        
        public Activity()
        {
            _vwmActivity = new ActivityViewModel();
            this.DataContext = _vwmActivity;
            InitializeComponent();
        }

        public event ClickEventHandler clearClicked;
        public event ClickEventHandler pauseClicked;
        public event ClickEventHandler resumeClicked;

        private void btnPause_Click(object sender, RoutedEventArgs e)
        {
            this._vwmActivity.IsPaused = true;

            // An event with no subscribers is null, and invoking it would throw a
            // NullReferenceException, so each handler checks before raising.
            if (pauseClicked != null)
            {
                pauseClicked();
            }
        }

        private void btnResume_Click(object sender, RoutedEventArgs e)
        {
            this._vwmActivity.IsPaused = false;

            if (resumeClicked != null)
            {
                resumeClicked();
            }
        }

        private void btnClear_Click(object sender, RoutedEventArgs e)
        {
            if (clearClicked != null)
            {
                clearClicked();
            }
        }

        public void AddText(string pText)
        {
            // Once the box holds 10000 or more lines, the new text replaces the whole log instead
            // of being appended. For example, at 10000 lines AddText("x") leaves only "x".
            if (txtActivity.LineCount < 10000)
            {
                txtActivity.AppendText(pText);
            }
            else
            {
                txtActivity.Text = pText;
            }
            // Scrolling runs after either branch, so the newest text stays in view.
            txtActivity.ScrollToEnd();
        }

        public void setWorkspaceLabel(string pValue)
        {
            this._vwmActivity.Title = pValue;
        }

        public void ClearText()
        {
            txtActivity.Clear();
        }

        #region IForm Members

        void IForm.Close()
        {
            // Inside the class, this.Close() resolves to the inherited public Window method, not
            // to this explicit interface member, so it does not recurse.
            this.Close();
        }

        void IForm.Show()
        {
            this.Show();
        }

        #endregion
							
    }
}
