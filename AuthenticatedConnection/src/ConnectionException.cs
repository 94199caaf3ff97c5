/*
 * Declares ConnectionException, which only forwards its message and inner exception to
 * System.Exception, and seven subclasses that add nothing but constructors, so callers tell
 * failures apart by type. Authorizer throws ConnectionDisconnectedException when the link drops
 * between attempts. AuthConnectionManager throws ConnectionAuthenticationException when no account
 * authenticates and ConnectionMissingProviderException for a null provider.
 * PersistentConnectionManager throws ConnectionCreationDissabledException and
 * ConnectionCreationFailedException. A catch on ConnectionException covers them all.
 */
using System;

namespace AuthenticatedConnection
{
    public class ConnectionException : Exception
    {
        public ConnectionException() : base()
        {
        }

        public ConnectionException(string message) : base(message)
        {
        }

        public ConnectionException(string message, Exception inner) : base(message, inner)
        {
        }
    }

    public class InvalidConnectionException : ConnectionException
    {
        public InvalidConnectionException(string message) : base(message)
        {
        }
    }

    public class ConnectionCreationDissabledException : ConnectionException
    {
        public ConnectionCreationDissabledException() : base()
        {
        }
    }

    public class ConnectionDisconnectedException : ConnectionException
    {
        public ConnectionDisconnectedException() : base()
        {
        }
    }

    public class ConnectionAuthenticationException : ConnectionException
    {
        public ConnectionAuthenticationException() : base()
        {
        }

        public ConnectionAuthenticationException(string message) : base(message)
        {
        }
    }

    public class ConnectionMissingProviderException : ConnectionException
    {
        public ConnectionMissingProviderException(string message) : base(message)
        {
        }
    }

    public class ConnectionNotFoundProviderException : ConnectionException
    {
        public ConnectionNotFoundProviderException(string message) : base(message)
        {
        }
    }

    public class ConnectionCreationFailedException : ConnectionException
    {
        public ConnectionCreationFailedException() : base()
        {
        }

        public ConnectionCreationFailedException(string message) : base(message)
        {
        }
    }
}
