/*
 * Minimal contract for anything with a Show call; IStatusIcon builds on it.
 */
namespace BelnoZo.Presentation.Interfaces
{
    public interface IShowable
    {
        void Show();
    }
}
