/*
 * Declares the delegate type for handlers that receive TailEventArgs from a sender.
 */
namespace Utilities.IO
{
    public delegate void TailEventHandler(object sender, TailEventArgs e);
}
