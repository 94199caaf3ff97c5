namespace BelnoZo.Presentation.Interfaces
{
    /// <summary>
    /// Interface for Remove Fileserver Permenantly form
    /// </summary>
    public interface IRemoveWorkspace : IForm
    {
        /// <summary>
        /// Confirms permanent removal of a workspace of an account.
        /// </summary>
        event ClickEventHandler removeWorkspaceClicked;
        event ClickEventHandler cancelClicked;

        void SetWorkspaceLabel(string pLabel);
        void SetAccount(string pAccount);
    }
}
