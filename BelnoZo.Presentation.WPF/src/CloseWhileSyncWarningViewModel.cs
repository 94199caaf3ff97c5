/*
 * An empty view model that adds no properties or logic to its ViewModel base.
 */
using Logging;

namespace BelnoZo.Presentation.WPF
{
    public class CloseWhileSyncWarningViewModel : ViewModel
    {
        public CloseWhileSyncWarningViewModel()
        {
        }
    }
}
