namespace BelnoZo.Presentation.Interfaces
{
    /// <summary>
    /// Icon is 0, so an unset view reads as Icon.
    /// </summary>
    public enum GUIWidgetView : byte
    {
        Icon, List, Thumbnail,
        // Names the callers (015) use.
        ListSize, ListSizeDate,
    }
}
