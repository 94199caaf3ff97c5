namespace BelnoZo.Presentation.WPF
{
    /// <summary>
    /// View-Model für's Dashboard (Hauptfenster)
    /// </summary>
    public class BlendDashboardViewModel : DashboardViewModel
    {
        /// <summary>
        /// Der Standardkonstruktor.
        /// </summary>
        public BlendDashboardViewModel()
        {
        }
    }
}
