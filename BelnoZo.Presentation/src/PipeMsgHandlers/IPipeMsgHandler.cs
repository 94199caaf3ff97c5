/*
 * Declares a handler with a single parameterless Handle call that returns nothing.
 */
namespace BelnoZo.Presentation.PipeMsgHandlers
{
    public interface IPipeMsgHandler
    {
        void Handle();
    }
}
