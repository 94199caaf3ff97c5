/*
 * Describes one account: its identity, its SMTP, IMAP and POP3 connection settings, default CC and
 * BCC lists, opaque bytes in DevX, and related servers keyed by Guid.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace Accounts;

public interface IAccount
{
    /// <summary>
    /// May be null when the account has no servers attached.
    /// </summary>
    ConcurrentDictionary<Guid, IServer>? IServers { get; set; }
    Guid ID { get; set; }
    string Email { get; set; }
    string ServerUserName { get; set; }
    /// <summary>
    /// System.Text.Json reads and writes this value through SpecifiedConverter&lt;string&gt;
    /// instead of the default string handling.
    /// </summary>
    [JsonConverter(typeof(SpecifiedConverter<string>))]
    string? EmailDisplayName { get; set; }
    string? Organisation { get; set; }
    string? SMTPUsername { get; set; }
    string? SMTPPassword { get; set; }
    string? SMTPServerAddress { get; set; }
    ushort? SMTPServerPort { get; set; }
    string? IMAPUsername { get; set; }
    string? IMAPPassword { get; set; }
    string? IMAPServerAddress { get; set; }
    ushort? IMAPServerPort { get; set; }
    string? POP3Username { get; set; }
    string? POP3Password { get; set; }
    string? POP3ServerAddress { get; set; }
    ushort? POP3ServerPort { get; set; }
    List<string>? CC { get; set; }
    List<string>? BCC { get; set; }
    byte[]? DevX { get; set; }
}
