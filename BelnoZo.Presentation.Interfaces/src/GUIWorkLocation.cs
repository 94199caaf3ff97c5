/*
 * Byte-backed work-location answers that the add-account wizard's finish page returns from
 * getWorkLocation.
 */
namespace BelnoZo.Presentation.Interfaces
{
    public enum GUIWorkLocation : byte
    {
        None,
        Road,
        Office,
        Home,
        NotApplicable,
        // Names the callers (068) use.
        Unknown,
    }
}
