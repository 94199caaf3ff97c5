/*
 * Hands out alert helpers: every Get call creates a new UserPopUp.
 */
using BelnoZo.Presentation.Interfaces;


namespace BelnoZo.Presentation.macOS
{
	public class PopUpFactory : IPopUpFactory
	{
		public IUserPopUp Get()
		{
			return new UserPopUp();
		}
	}
}
