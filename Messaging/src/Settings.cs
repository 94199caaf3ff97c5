/*
 * Process-wide message timeout that can be changed at runtime; it defaults to 10000.
 */
namespace Messaging
{
    public static class Settings
    {
        static int _intTimeOut = 10000;
        public static int MessageTimeOut { get { return _intTimeOut; } set { _intTimeOut = value; } }
    }
}
