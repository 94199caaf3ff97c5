// Stand-in for the state behind the BelnoZo servers (no registry serves them): accounts and their tokens,
// workspaces ("fileservers") with permissions, each workspace's nodes with file data and its change log, pipe
// messages waiting for Poll, and the sync sessions opened by SyncRequest. Held in memory; Gate guards all of it.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using IO;
using Messaging.Enum;
using SyncLib.DB;

namespace BelnoZoServer
{
    public class Account
    {
        public string Email, Password, FirstName, LastName, Language = "en", Brand = "";
        public bool Confirmed;
        public DateTime Created = DateTime.UtcNow;
        /// <summary>The account's client (SSL tunnel) key and certificate, made on first request.</summary>
        public (Org.BouncyCastle.Crypto.AsymmetricCipherKeyPair Keys, Org.BouncyCastle.X509.X509Certificate Certificate)? ClientCertificate;
    }

    public class Permission
    {
        public string Email, Path = "", Access = "ReadWrite", Status = "Owner"; // Status: the account's kind on the workspace (Owner, Guest, Admin, None), parsed by the client
        public bool AllowInvite = true, AllowFolderLink = true, AllowWidget = true, AllowEmail2Folder = true;
    }

    public class Node
    {
        public string Path, Hash = "";
        public NodeType Type;
        public long Ctime, Mtime;
        public byte[] Data = new byte[0];
    }

    public class Change
    {
        public long Seq, Created;
        public string Path;
        public NodeType NodeType;
        public EventType EventType;
        public Guid Location;
    }

    public class PathLock
    {
        public string Path, Email;
        public Guid Location;
        public long Expiry; // unix seconds
    }

    public class Workspace
    {
        public string Name, Label, OwnerEmail;
        public readonly List<Permission> Permissions = new List<Permission>();
        public readonly Dictionary<string, Node> Nodes = new Dictionary<string, Node>();
        public readonly List<Change> Changes = new List<Change>();
        private readonly Dictionary<string, PathLock> locks = new Dictionary<string, PathLock>();
        /// <summary>The locks held now, by path (expired ones are dropped).</summary>
        public Dictionary<string, PathLock> Locks
        {
            get
            {
                var now = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
                foreach (var gone in locks.Values.Where(l => l.Expiry <= now).ToList())
                    locks.Remove(gone.Path);
                return locks;
            }
        }
        public DateTime LastChange = DateTime.UtcNow;
        public long Size => Nodes.Values.Sum(n => (long)n.Data.Length);
    }

    /// <summary>A share link made on a file (GetPrideRia) or folder (GetFolderLink, SendFolderLink: sent to Recipients); -1 = no limit.</summary>
    public class Link
    {
        public string Token = Guid.NewGuid().ToString("N"), Workspace, Path, Email, Password;
        public string[] Recipients = new string[0];
        public bool Folder;
        public int ExpiryDays = -1, ExpiryDownloads = -1;
    }

    public class PipeMessage
    {
        public long Seq;
        public Guid Origin;
        public string Task;
        public XElement Body;
        public DateTime Created = DateTime.UtcNow;
    }

    public class SyncSession
    {
        public Guid Id = Guid.NewGuid(), Location;
        public Account Account;
        public Workspace Workspace;
        public long Delivered;
    }

    public class Store
    {
        /// <summary>Quota of every workspace in MB.</summary>
        public long QuotaMB = 10240;
        public readonly object Gate = new object();
        public readonly Dictionary<string, Account> Accounts = new Dictionary<string, Account>(StringComparer.OrdinalIgnoreCase);
        public readonly Dictionary<string, Account> Tokens = new Dictionary<string, Account>();
        public readonly List<Workspace> Workspaces = new List<Workspace>();
        public readonly List<(string Email, PipeMessage Message)> Pipe = new List<(string, PipeMessage)>();
        public readonly Dictionary<(string, Guid), long> PipeRead = new Dictionary<(string, Guid), long>();
        /// <summary>Last change a location confirmed per workspace; absent until its first sync confirms.</summary>
        public readonly Dictionary<(string, Guid), long> Confirmed = new Dictionary<(string, Guid), long>();
        public readonly Dictionary<Guid, SyncSession> Sessions = new Dictionary<Guid, SyncSession>();
        public readonly Dictionary<string, string> Settings = new Dictionary<string, string>();
        public readonly List<Link> Links = new List<Link>();
        /// <summary>Log archives clients uploaded (to /log/...), by location.</summary>
        public readonly List<(string Location, byte[] Zip)> LogArchives = new List<(string, byte[])>();
        /// <summary>The client release offered: newest, oldest still allowed, and the unix time that is enforced from ("" = none).</summary>
        public string AvailableVersion = "", ForceVersion = "", UpdateDeadline = "";
        /// <summary>The description (computer name) each client location gave itself, by location id.</summary>
        public readonly Dictionary<Guid, string> Locations = new Dictionary<Guid, string>();
        /// <summary>Locations the owner reported stolen, and those that since confirmed they removed their data.</summary>
        public readonly HashSet<Guid> Stolen = new HashSet<Guid>(), Shredded = new HashSet<Guid>();
        /// <summary>Accounts reported stolen as a whole: each of their locations that polls is reported stolen.</summary>
        public readonly HashSet<string> StolenAccounts = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        private long seq;

        public long NextSeq() => ++seq;

        public Account AddAccount(string email, string password, string firstName, string lastName, bool confirmed)
        {
            var account = new Account { Email = email, Password = password, FirstName = firstName ?? "", LastName = lastName ?? "", Confirmed = confirmed };
            Accounts.Add(email, account);
            return account;
        }

        public string NewToken(Account account)
        {
            var token = Guid.NewGuid().ToString("N");
            Tokens[token] = account;
            return token;
        }

        public Account ByToken(string token) => token != null && Tokens.TryGetValue(token, out var a) ? a : null;

        public Workspace ByName(string name) => Workspaces.FirstOrDefault(w => w.Name == name);

        public Workspace ByLabel(string label) => Workspaces.FirstOrDefault(w => string.Equals(w.Label, label?.Trim(), StringComparison.OrdinalIgnoreCase));

        public Permission PermissionOf(Workspace ws, Account account) =>
            ws?.Permissions.FirstOrDefault(p => string.Equals(p.Email, account?.Email, StringComparison.OrdinalIgnoreCase));

        public IEnumerable<Workspace> WorkspacesOf(Account account) => Workspaces.Where(w => PermissionOf(w, account) != null);

        private static int lastWorkspaceNumber; // names are unique in the process too: tests start several stand-ins, the client caches workspaces by name

        public Workspace CreateWorkspace(Account owner, string label)
        {
            var ws = new Workspace { Name = "fs" + System.Threading.Interlocked.Increment(ref lastWorkspaceNumber), Label = label.Trim(), OwnerEmail = owner.Email };
            ws.Permissions.Add(new Permission { Email = owner.Email });
            Workspaces.Add(ws);
            return ws;
        }

        public void Post(string email, Guid origin, string task, XElement body) =>
            Pipe.Add((email, new PipeMessage { Seq = NextSeq(), Origin = origin, Task = task, Body = body }));

        /// <summary>Messages for the account that the location has not fetched and did not cause itself.</summary>
        public List<PipeMessage> TakePipe(Account account, Guid location)
        {
            PipeRead.TryGetValue((account.Email, location), out var read);
            var list = Pipe.Where(p => string.Equals(p.Email, account.Email, StringComparison.OrdinalIgnoreCase) && p.Message.Seq > read)
                           .Select(p => p.Message).ToList();
            if (list.Count > 0)
                PipeRead[(account.Email, location)] = list.Max(m => m.Seq);
            return list.Where(m => m.Origin != location).ToList();
        }

        public static string Norm(string path) => (path ?? "").Replace('\\', '/').Trim('/');

        public static string Parent(string path) => path.LastIndexOf('/') is var i && i < 0 ? "" : path.Substring(0, i);

        /// <summary>Adds or changes a node; data is null for a directory. Logs the change.</summary>
        public ResponseCode Put(Workspace ws, string path, NodeType type, long ctime, long mtime, byte[] data, string hash, Guid location)
        {
            var parent = Parent(path);
            if (path == "")
                return ResponseCode.IncorrectNodeType;
            if (parent != "" && (!ws.Nodes.TryGetValue(parent, out var p) || p.Type != NodeType.Directory))
                return ResponseCode.ParentNotFound;
            ws.Nodes.TryGetValue(path, out var node);
            if (node != null && node.Type != type)
                return ResponseCode.IncorrectNodeType;
            var kind = node == null ? EventType.New
                : type == NodeType.File && node.Hash != hash ? EventType.DataUpdated
                : EventType.PropertiesUpdated;
            node = node ?? new Node { Path = path, Type = type };
            node.Ctime = ctime;
            node.Mtime = mtime;
            if (data != null)
            {
                node.Data = data;
                node.Hash = hash;
            }
            ws.Nodes[path] = node;
            Log(ws, path, type, kind, location);
            return ResponseCode.Success;
        }

        public ResponseCode Remove(Workspace ws, string path, NodeType type, Guid location)
        {
            if (!ws.Nodes.TryGetValue(path, out var node))
                return ResponseCode.NodeNotFound;
            if (node.Type != type)
                return ResponseCode.IncorrectNodeType;
            if (ws.Nodes.Keys.Any(k => Parent(k) == path && k != path))
                return ResponseCode.DirectoryNotEmpty;
            ws.Nodes.Remove(path);
            Log(ws, path, type, EventType.Deleted, location);
            return ResponseCode.Success;
        }

        /// <summary>Moves a node and what lies under it to a free path in an existing folder; logs each old path deleted, each new one added.</summary>
        public ResponseCode Move(Workspace ws, string from, string to, Guid location)
        {
            if (!ws.Nodes.ContainsKey(from))
                return ResponseCode.NodeNotFound;
            var parent = Parent(to);
            if (to == "" || ws.Nodes.ContainsKey(to) || (to + "/").StartsWith(from + "/") || parent != "" && (!ws.Nodes.TryGetValue(parent, out var p) || p.Type != NodeType.Directory))
                return ResponseCode.ParentNotFound;
            foreach (var node in ws.Nodes.Values.Where(n => n.Path == from || n.Path.StartsWith(from + "/")).OrderBy(n => n.Path.Length).ToList())
            {
                ws.Nodes.Remove(node.Path);
                Log(ws, node.Path, node.Type, EventType.Deleted, location);
                node.Path = to + node.Path.Substring(from.Length);
                ws.Nodes[node.Path] = node;
                Log(ws, node.Path, node.Type, EventType.New, location);
            }
            return ResponseCode.Success;
        }

        private void Log(Workspace ws, string path, NodeType type, EventType kind, Guid location)
        {
            ws.LastChange = DateTime.UtcNow;
            ws.Changes.Add(new Change { Seq = NextSeq(), Path = path, NodeType = type, EventType = kind, Location = location,
                                        Created = DateTimeOffset.UtcNow.ToUnixTimeSeconds() });
        }
    }
}
