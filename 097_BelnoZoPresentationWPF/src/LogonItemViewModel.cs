namespace BelnoZo.Presentation.WPF
{
    /// <summary>
    /// The logon entry the EnterClicked delegate (KnightRiderEventArgs.cs) hands on. No view of the tree fills
    /// or reads one (there is no WPF logon view), so it has no members (written for the build).
    /// </summary>
    public class LogonItemViewModel : ViewModel
    {
    }
}
