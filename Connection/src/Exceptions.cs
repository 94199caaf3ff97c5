/*
 * Exception hierarchy for the connection layer; every type derives from ConnectionException, so
 * one catch of that type covers them all.
 */
using System;

namespace Connection
{
    public class ConnectionException : Exception
    {
        public ConnectionException() : base() { }
        public ConnectionException(string message) : base(message) { }
        public ConnectionException(string message, Exception inner) : base(message, inner) { }
    }

    public class InvalidConnectionException : ConnectionException
    {
        public InvalidConnectionException(string message) : base(message) { }
    }

    /// <summary>
    /// Thrown by PersistentConnectionManager.GetConnection when creation is switched off and the
    /// key has no pooled connection.
    /// </summary>
    public class ConnectionCreationDissabledException : ConnectionException
    {
        public ConnectionCreationDissabledException() { }
    }

    /// <summary>
    /// Thrown by Authorizer when the connection is no longer CONNECTED before an attempt.
    /// </summary>
    public class ConnectionDisconnectedException : ConnectionException
    {
        public ConnectionDisconnectedException() { }
    }

    /// <summary>
    /// Thrown by AuthConnectionManager when no supplied account authenticates.
    /// </summary>
    public class ConnectionAuthenticationException : ConnectionException
    {
        public ConnectionAuthenticationException() { }
        public ConnectionAuthenticationException(string message) : base(message) { }
    }
    /// <summary>
    /// Thrown when a required provider in AuthConnectionProviders is null.
    /// </summary>
    public class ConnectionMissingProviderException : ConnectionException
    {
        public ConnectionMissingProviderException(string message) : base(message) { }
    }
    public class ConnectionNotFoundProviderException : ConnectionException
    {
        public ConnectionNotFoundProviderException(string message) : base(message) { }
    }
    /// <summary>
    /// Thrown after every creation attempt ended without a CONNECTED client.
    /// </summary>
    public class ConnectionCreationFailedException : ConnectionException
    {
        public ConnectionCreationFailedException() { }
        public ConnectionCreationFailedException(string message) : base(message) { }
    }
}
