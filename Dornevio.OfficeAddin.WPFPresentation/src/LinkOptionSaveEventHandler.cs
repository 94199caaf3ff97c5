/*
 * Signature for LinkOptionSave handlers, such as the one PrideRiaOptionsController attaches to
 * each dialog.
 */
using BelnoZo.Branding.Properties;

namespace Dornevio.OfficeAddin.WPFPresentation
{
    public delegate void LinkOptionSaveEventHandler(object source, LinkOptionSaveEventArgs eventArgs);
}
