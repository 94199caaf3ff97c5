/*
 * Pairs an interface exposing a PasswordChanged event with the delegate type its handlers use.
 */
namespace Utilities
{
    public interface IPasswordProvider
    {
        event PasswordChangedEventHandler PasswordChanged;
    }
    
    public delegate void PasswordChangedEventHandler(object sender, PasswordEventArgs e);
}
