/*
 * Contract for a form that only displays a vault name validation status.
 */
namespace BelnoZo.Presentation.Interfaces
{
    public interface IValidateVaultName : IForm
    {
        void SetValidationStatus(GUIValidationStatus eValidStatus);
    }
}
