/*
 * Factory contract whose single Get method returns an IUserPopUp.
 */
namespace BelnoZo.Presentation.Interfaces
{
	public interface IPopUpFactory
	{
		IUserPopUp Get();
	}
}
