using System.Windows.Controls;

namespace BelnoZo.Presentation.WPF.UserControls
{
    /// <summary>
    /// Busy sign (written for the build: the tree has none): a small running progress bar.
    /// </summary>
    public class Hourglass : UserControl
    {
        public Hourglass()
        {
            Content = new ProgressBar { IsIndeterminate = true, Width = 16, Height = 16 };
        }
    }
}
