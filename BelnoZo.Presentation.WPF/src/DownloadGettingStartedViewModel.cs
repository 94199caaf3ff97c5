using System.Windows;
using System.Windows.Controls;

using BelnoZo.Presentation.Interfaces;

namespace BelnoZo.Presentation.WPF
{
    /// <summary>
    /// ViewModel class for the download getting started window.
    /// </summary>
    public class DownloadGettingStartedViewModel : ViewModel
    {
        /// <summary>
        /// Holds no state; it only serves as the window's DataContext.
        /// </summary>
        public DownloadGettingStartedViewModel()
        {
        }
    }
}
