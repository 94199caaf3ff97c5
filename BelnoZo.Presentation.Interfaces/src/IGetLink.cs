/*
 * Get-link view: copyToClipboardClicked passes six values typed int, int, bool, string, string,
 * bool.
 */
namespace BelnoZo.Presentation.Interfaces
{
    public interface IGetLink : IForm
    {
        event genericEventHandler<int, int, bool, string, string, bool> copyToClipboardClicked;
        event genericEventHandler cancelClicked;
        void SetName(string pValue);

        
    }
}
