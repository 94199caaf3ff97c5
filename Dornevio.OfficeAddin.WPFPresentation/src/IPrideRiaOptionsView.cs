/*
 * Contract for the link options dialog, which PrideRiaOptionsView implements and
 * PrideRiaOptionsController calls while listening to LinkOptionSave.
 */
using Dornevio.DashboardApi;

namespace Dornevio.OfficeAddin.WPFPresentation
{
    public interface IPrideRiaOptionsView
    {
        bool GetPrideRiaOptions(OptionsModel model, bool getDestinationPath, bool someFilesCopied, string singleFileName);
        event LinkOptionSaveEventHandler LinkOptionSave;
    }
}
