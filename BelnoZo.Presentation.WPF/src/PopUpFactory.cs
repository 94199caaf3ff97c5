using BelnoZo.Presentation.Interfaces;

namespace BelnoZo.Presentation.WPF
{
    /// <summary>
    /// The Windows pop-up factory 017's AppConfig hands to PopUpProvider (written for the build after the macOS
    /// one in 015: the tree has no WPF one). Each call gives a new pop-up.
    /// </summary>
    public class PopUpFactory : IPopUpFactory
    {
        public IUserPopUp Get()
        {
            return new UserPopUp();
        }
    }
}
