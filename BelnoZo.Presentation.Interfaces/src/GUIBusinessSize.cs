/*
 * Byte-backed business-size answers that the add-account wizard's finish page returns from
 * getBusinessSize; each member after None names a size range in its name.
 */
namespace BelnoZo.Presentation.Interfaces
{
    public enum GUIBusinessSize : byte
    {
        /// <summary>
        /// None has value zero, so it is also what an unset field of this type holds.
        /// </summary>
        None,
        FinishAddAccoutWizard_Marketing_Size_1,
        FinishAddAccoutWizard_Marketing_Size_2_5,
        FinishAddAccoutWizard_Marketing_Size_6_20,
        FinishAddAccoutWizard_Marketing_Size_21_200,
        FinishAddAccoutWizard_Marketing_Size_200Plus,
        // Names the callers (068) use.
        Unknown,
    }
}
