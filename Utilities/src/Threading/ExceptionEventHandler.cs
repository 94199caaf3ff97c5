/*
 * Internal delegate pairing an exception with a delegate and its arguments.
 */
using System;

namespace Utilities.Threading {
    internal delegate void ExceptionEventHandler(object sender, Exception e, Delegate del, params object[] args);
}
