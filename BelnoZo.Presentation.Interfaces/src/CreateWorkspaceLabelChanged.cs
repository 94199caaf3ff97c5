/*
 * Delegate type for handlers that receive a workspace label as a string.
 */
namespace BelnoZo.Presentation.Interfaces
{
    public delegate void CreateWorkspaceLabelChangedEventHandler(string pValue);
}
