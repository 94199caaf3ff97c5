/*
 * Contract for an options dialog: it is shown with an OptionsModel, receives file servers through
 * a set-only property and reports saves through AddinOptionSave.
 */
using Dornevio.DashboardApi;
using System.Collections.Generic;

namespace Dornevio.OfficeAddin.WPFPresentation
{
    public interface IAddinOptionsView
    {
        bool ShowOptions(OptionsModel model);
        event AddinOptionSaveEventHandler AddinOptionSave;
        List<Fileserver> Fileservers { set; }
    }
}
