/*
 * Dialog contract for importing contacts, in which bool getters report the chosen source and the
 * Gmail credentials or CSV path are read as strings.
 */
namespace BelnoZo.Presentation.Interfaces
{
    public interface IImportContacts : IForm
    {
        event ClickEventHandler importClicked;
        event ClickEventHandler cancelClicked;
        bool ImportOutlook();
        bool ImportOutlookExpress();
        bool ImportGmail();
        bool ImportCSV();
        string GetGmailUserName();
        string GetGmailPassword();
        string GetCSVPath();
    }
}
