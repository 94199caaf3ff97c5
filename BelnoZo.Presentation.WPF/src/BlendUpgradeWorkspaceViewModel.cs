/*
 * Subclass of UpgradeWorkspaceViewModel that adds nothing; its constructor just runs the base one.
 */
namespace BelnoZo.Presentation.WPF
{
    internal class BlendUpgradeWorkspaceViewModel : UpgradeWorkspaceViewModel
    {
        public BlendUpgradeWorkspaceViewModel() : base()
        {
        }
    }
}
