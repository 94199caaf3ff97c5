/*
 * Names the kinds of server-pushed messages and defines the fields every message exposes.
 */
namespace ClientAPI.Response.Pipe
{
    public enum PipeMessageType
    {
        NewWorkspace,
        UpdateWorkspace,
        DeleteLocalWorkspace,
        StartAccountTrial,
        EndAccountTrial,
        UpdatePassword,
        AccountConfirmed,
        UpdateAccountInfo,
        UpdateUserList,
        UpdateSetting,
        /// <summary>
        /// Alias with the same value as UpdateSetting, so the two names compare equal and a switch
        /// can list only one of them.
        /// </summary>
        UpdateSettings = UpdateSetting
    }

    public interface IPipeMessage
    {
        string AccountName { get; }

        string Password { get; }

        PipeMessageType Task { get; }
    }
}
