// Stand-in for the BelnoZo controller and storage API (`/ctrller/api.php`, `/storage/api.php`), which no registry
// serves: form POSTs with a `Task` field, XML replies `<Response><Status>n</Status><Message>..</Message>..`, status
// numbers as in ClientAPI.Status (1 = success). Element names follow ClientAPI's and BelnoZo.Business' readers.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using IO;

namespace BelnoZoServer
{
    public class ApiService
    {
        private const int Success = 1, InvalidTask = 1005, FileserverNotFound = 2002, FileOrFolderDoesNotExist = 2003, RequiredPath = 3032, InvalidEmailAddress = 4003,
            NotLoggedIn = 4004, UnauthorizedAction = 4006, FileserverLabelExists = 4018, InvalidFileserverLabel = 4020, InvalidFileOrFolderName = 4029, ReportedStolen = 4081;
        private static readonly Regex EmailRule = new Regex(@"^[^@\s]+@[^@\s]+$");
        private static readonly Regex LabelRule = new Regex(@"^[^\x00-\x1f/\\:*?""<>|.][^\x00-\x1f/\\:*?""<>|]{0,63}$"); // a label names a folder
        private readonly Store store;
        private readonly Func<bool> syncServerUp;

        public ApiService(Store store, Func<bool> syncServerUp)
        {
            this.store = store;
            this.syncServerUp = syncServerUp;
        }

        private class Fail : Exception
        {
            public readonly int Status;
            public Fail(int status, string message) : base(message) { Status = status; }
        }

        /// <summary>The XML reply to one request; baseUrl is scheme://host:port the request came in on.</summary>
        public string Handle(string path, NameValueCollection form, string baseUrl)
        {
            var task = form["Task"] ?? "";
            var body = new List<object>();
            int status = Success;
            string message = "";
            try
            {
                lock (store.Gate)
                    body.AddRange(Run(task, path, form, baseUrl));
            }
            catch (Fail f)
            {
                status = f.Status;
                message = f.Message;
            }
            return new XElement("Response", new XElement("Status", status), new XElement("Message", message), body).ToString(SaveOptions.DisableFormatting);
        }

        private IEnumerable<object> Run(string task, string path, NameValueCollection f, string baseUrl)
        {
            var location = Guid.TryParse(f["LocationID"], out var l) ? l : Guid.Empty;
            switch (task)
            {
                case "CreateAccount":
                {
                    var email = (f["Email"] ?? "").Trim();
                    if (!EmailRule.IsMatch(email)) throw new Fail(InvalidEmailAddress, "Invalid email address");
                    if (store.Accounts.ContainsKey(email)) throw new Fail(UnauthorizedAction, "An account with this email exists");
                    if (string.IsNullOrEmpty(f["Password"])) throw new Fail(UnauthorizedAction, "Password required");
                    var account = store.AddAccount(email, f["Password"], f["FirstName"], f["LastName"], string.Equals(f["SkipConfirm"], "true", StringComparison.OrdinalIgnoreCase));
                    account.Language = f["Language"] ?? account.Language;
                    account.Brand = f["Brand"] ?? "";
                    return new object[] { new XElement("Token", store.NewToken(account)) };
                }
                case "Logon":
                {
                    var name = f["Email"] ?? f["Username"];
                    if (name == null || !store.Accounts.TryGetValue(name, out var account) || account.Password != f["Password"])
                        throw new Fail(NotLoggedIn, "Incorrect logon details");
                    return new object[] { new XElement("Token", store.NewToken(account)) };
                }
                case "CheckAccountStatus":
                {
                    var email = (f["Email"] ?? "").Trim();
                    if (!EmailRule.IsMatch(email)) throw new Fail(InvalidEmailAddress, "Invalid email address");
                    // Accounts here sign on with a password ("Basic"); an unknown address may sign up.
                    return new object[] { new XElement("Email", email), new XElement("AccountStatus", store.Accounts.ContainsKey(email) ? "Existing" : "New"),
                        new XElement("AuthMethod", "Basic"), new XElement("AllowRememberPassword", "true") };
                }
                case "UpdateComputerDescription":
                {
                    var a = Caller(f);
                    if (a.Password != f["Password"]) throw new Fail(NotLoggedIn, "Incorrect logon details");
                    if (string.IsNullOrWhiteSpace(f["Description"])) throw new Fail(UnauthorizedAction, "Description required");
                    store.Locations[location] = f["Description"];
                    return new object[0];
                }
                case "TheftGuardSuccess":
                    if (!store.Stolen.Remove(location)) throw new Fail(UnauthorizedAction, "Not reported stolen");
                    store.Shredded.Add(location);
                    return new object[0];
                case "Logout":
                    Caller(f);
                    store.Tokens.Remove(f["Token"]);
                    return new object[0];
                case "GetAccountInfo":
                {
                    var a = Caller(f);
                    var expiry = a.Confirmed ? "" : new DateTimeOffset(a.Created.AddDays(14)).ToUnixTimeSeconds().ToString();
                    return new object[] { new XElement("AccountInfo", new XElement("Name", a.Email), new XElement("FirstName", a.FirstName),
                        new XElement("LastName", a.LastName), new XElement("Email", a.Email), new XElement("Language", a.Language),
                        new XElement("BrandingID", a.Brand), new XElement("TwoFactorSecret", ""), new XElement("Confirmed", a.Confirmed ? "true" : "false"),
                        new XElement("ConfirmationExpiryDateSeconds", expiry), new XElement("IsTrial", "false"), new XElement("TrialExpiryDateSeconds", "")),
                        string.Equals(f["ExtendedInfo"], "true", StringComparison.OrdinalIgnoreCase) ? ServerInfo(a, f["CertKey"]) : null };
                }
                case "GetFileservers":
                {
                    var a = Caller(f);
                    return new object[] { new XElement("Fileservers", store.WorkspacesOf(a).Select(w => Element(w, baseUrl, false))) };
                }
                case "GetFileserverInfo":
                {
                    var a = f["Token"] == null ? null : Caller(f);
                    var ws = f["FileserverName"] != null ? store.ByName(f["FileserverName"]) : store.ByLabel(f["FileserverLabel"]);
                    if (ws == null || a != null && store.PermissionOf(ws, a) == null) throw new Fail(FileserverNotFound, "Fileserver not found");
                    return new object[] { new XElement("Fileservers", Element(ws, baseUrl, true)) };
                }
                case "CheckFileserverLabel":
                    return new object[] { new XElement("FileserverLabel", FreeLabel(f["FileserverLabel"])) };
                case "CreateFileserver":
                {
                    var a = Caller(f);
                    var ws = store.CreateWorkspace(a, FreeLabel(f["FileserverLabel"]));
                    store.Post(a.Email, location, "NewWorkspace", new XElement("Workspace", new XElement("WorkspaceName", ws.Name), new XElement("Label", ws.Label)));
                    return new object[] { new XElement("Fileservers", Element(ws, baseUrl, false)) };
                }
                case "GetPermissions":
                {
                    var a = Caller(f);
                    var ws = store.ByName(f["FileserverName"]);
                    if (ws == null || store.PermissionOf(ws, a) == null) throw new Fail(FileserverNotFound, "Fileserver not found");
                    var wanted = ws.Permissions.Where(p => string.IsNullOrEmpty(f["Email"]) || string.Equals(p.Email, f["Email"], StringComparison.OrdinalIgnoreCase))
                                               .Where(p => string.IsNullOrEmpty(f["Path"]) || p.Path == Store.Norm(f["Path"]));
                    return new object[] { new XElement("Permissions", wanted.Select(p => new XElement("Permission", new XElement("Email", p.Email),
                        new XElement("Path", p.Path), new XElement("Access", p.Access), new XElement("AllowInvite", p.AllowInvite),
                        new XElement("AllowFolderLink", p.AllowFolderLink), new XElement("AllowWidget", p.AllowWidget),
                        new XElement("AllowEmail2Folder", p.AllowEmail2Folder), new XElement("Status", p.Status)))) };
                }
                case "Poll":
                {
                    var a = Caller(f);
                    // A location reported stolen learns it at its next check-in, until it says it removed its data.
                    if (store.StolenAccounts.Contains(a.Email) && !store.Shredded.Contains(location)) store.Stolen.Add(location);
                    if (store.Stolen.Contains(location)) throw new Fail(ReportedStolen, "This computer was reported stolen");
                    return new object[] { new XElement("Messages", store.TakePipe(a, location).Select(m => new XElement("PipeMsg",
                        new XElement("Header", new XElement("Task", m.Task), new XElement("AccountName", a.Email), new XElement("Password", ""),
                            new XElement("LocationID", m.Origin), new XElement("ClientVersion", ""),
                            new XElement("CreationTstamp", m.Created.ToString("yyyy-MM-dd HH:mm:ss"))),
                        // A message posted as a whole Body element carries its fields as they are.
                        new XElement("Body", m.Body.Name == "Body" ? (object)m.Body.Elements() : m.Body)))) };
                }
                case "CreateLock":
                case "UnLock":
                {
                    var a = Caller(f);
                    var ws = store.ByName(f["FileserverName"]);
                    var permission = store.PermissionOf(ws, a);
                    if (permission == null) throw new Fail(FileserverNotFound, "Fileserver not found");
                    var lockPath = Store.Norm(f["Path"]);
                    if (lockPath == "") throw new Fail(RequiredPath, "Path required");
                    ws.Locks.TryGetValue(lockPath, out var held);
                    if (held != null && !string.Equals(held.Email, a.Email, StringComparison.OrdinalIgnoreCase))
                        throw new Fail(UnauthorizedAction, "Locked by " + held.Email);
                    if (task == "UnLock")
                    {
                        if (held == null) throw new Fail(FileOrFolderDoesNotExist, "No lock on " + lockPath);
                        ws.Locks.Remove(lockPath);
                        return new object[0];
                    }
                    if (permission.Access != "ReadWrite") throw new Fail(UnauthorizedAction, "No write access");
                    if (!int.TryParse(f["Duration"], out var seconds) || seconds <= 0) throw new Fail(UnauthorizedAction, "Invalid duration");
                    ws.Locks[lockPath] = new PathLock { Path = lockPath, Email = a.Email, Location = location, Expiry = DateTimeOffset.UtcNow.ToUnixTimeSeconds() + seconds };
                    return new object[0];
                }
                case "GetPrideRia":
                case "GetFolderLink":
                case "SendFolderLink":
                {
                    var a = Caller(f);
                    var ws = store.ByName(f["FileserverName"]);
                    var permission = CallerPermission(ws, f);
                    if (!permission.AllowFolderLink) throw new Fail(UnauthorizedAction, "No link rights");
                    var folder = task != "GetPrideRia";
                    var linkPath = Store.Norm(f["Path"]);
                    if (!(ws.Nodes.TryGetValue(linkPath, out var node) ? node.Type == (folder ? NodeType.Directory : NodeType.File) : folder && linkPath == ""))
                        throw new Fail(FileOrFolderDoesNotExist, (folder ? "No folder " : "No file ") + linkPath);
                    var link = new Link { Workspace = ws.Name, Path = linkPath, Email = a.Email, Folder = folder, Password = f["AccessPassword"],
                        ExpiryDays = int.TryParse(f["ExpiryDays"], out var days) ? days : -1, ExpiryDownloads = int.TryParse(f["ExpiryDownloads"], out var n) ? n : -1,
                        Recipients = f.GetValues("Emails[]") ?? new string[0] };
                    if (task == "SendFolderLink" && (link.Recipients.Length == 0 || link.Recipients.Any(r => !EmailRule.IsMatch(r))))
                        throw new Fail(InvalidEmailAddress, "Invalid email address");
                    store.Links.Add(link); // a sent link is mailed to its recipients by the real server
                    return task == "SendFolderLink" ? new object[0] : new object[] { new XElement(folder ? "FolderLink" : "PrideRia", baseUrl + "/link/" + link.Token) };
                }
                case "ls":
                {
                    var ws = store.ByName(f["FileserverName"]);
                    CallerPermission(ws, f);
                    var lsPath = Store.Norm(f["Path"]);
                    var listed = ws.Nodes.TryGetValue(lsPath, out var one) && one.Type == NodeType.File ? new[] { one }
                        : lsPath == "" || one != null ? ws.Nodes.Values.Where(x => Store.Parent(x.Path) == lsPath).ToArray()
                        : throw new Fail(FileOrFolderDoesNotExist, "No such path " + lsPath);
                    return new object[] { new XElement("FileInfos", listed.Select(x => new XElement("FileInfo", new XElement("Name", x.Path.Substring(x.Path.LastIndexOf('/') + 1)),
                        new XElement("Path", "/" + x.Path), new XElement("IsFolder", x.Type == NodeType.Directory), new XElement("Size", x.Data.Length),
                        new XElement("LastModifiedDstamp", x.Mtime)))) };
                }
                case "RemoveArchive": // the location's archive of the workspace: its next sync is a first, full one
                {
                    var ws = store.ByName(f["FileserverName"]);
                    CallerPermission(ws, f);
                    store.Confirmed.Remove((ws.Name, location));
                    return new object[0];
                }
                case "InviteUser": // the guests get a permission on the path; an address already on the workspace keeps its own
                {
                    var ws = store.ByName(f["FileserverName"]);
                    var inviter = CallerPermission(ws, f);
                    if (!inviter.AllowInvite) throw new Fail(UnauthorizedAction, "Not allowed to invite");
                    var emails = f.GetValues("Emails[]") ?? new string[0];
                    if (emails.Length == 0 || emails.Any(e => !EmailRule.IsMatch(e))) throw new Fail(InvalidEmailAddress, "Invalid email address");
                    bool Allowed(string name) => bool.TryParse(f[name], out var b) && b;
                    foreach (var email in emails.Where(e => !ws.Permissions.Any(p => string.Equals(p.Email, e, StringComparison.OrdinalIgnoreCase))))
                        ws.Permissions.Add(new Permission { Email = email, Path = Store.Norm(f["Path"]), Access = f["Access"], Status = "Guest", AllowInvite = Allowed("AllowInvite"),
                            AllowFolderLink = Allowed("AllowFolderLink"), AllowWidget = Allowed("AllowWidget"), AllowEmail2Folder = Allowed("OpenEmail2Folder") });
                    return new object[0];
                }
                case "Mv":
                {
                    var ws = store.ByName(f["FileserverName"]);
                    var permission = CallerPermission(ws, f);
                    if (permission.Access != "ReadWrite") throw new Fail(UnauthorizedAction, "No write access");
                    var from = Store.Norm(f["OldPath"]);
                    if (from == "") throw new Fail(RequiredPath, "Path required");
                    var moved = store.Move(ws, from, Store.Norm(f["NewPath"]), location);
                    if (moved == Messaging.Enum.ResponseCode.NodeNotFound) throw new Fail(FileOrFolderDoesNotExist, "No such path " + from);
                    if (moved != Messaging.Enum.ResponseCode.Success) throw new Fail(InvalidFileOrFolderName, "Cannot move to " + f["NewPath"]);
                    return new object[0];
                }
                case "GetClientSettings":
                    return new object[] { SettingsElement() };
                case "GetServiceStatus":
                {
                    var services = new List<string> { path.StartsWith("/storage") ? "StorageApi" : "ControllerApi" };
                    if (syncServerUp()) services.Add("PersistentConnection");
                    return new object[] { new XElement("Services", services.Select(s => new XElement("Service", new XElement("Type", s), new XElement("Status", "Available")))) };
                }
                case "DashboardLog":
                    Console.WriteLine($"DashboardLog from {f["LocationID"]}: {f["LogCode"]} {f["LogMsg"]} - {f["LogDescription"]}");
                    return new object[0];
                default:
                    throw new Fail(InvalidTask, "Unknown task " + task);
            }
        }

        /// <summary>The JSON reply of /api/controller/Client/Version/{brand}/{os}: the client release the store offers.</summary>
        public string ClientVersion()
        {
            lock (store.Gate)
                return $"{{\"status\":200,\"message\":\"success\",\"data\":{{\"availableVersion\":\"{store.AvailableVersion}\",\"forceVersion\":\"{store.ForceVersion}\",\"deadline\":\"{store.UpdateDeadline}\"}}}}";
        }

        public XElement SettingsElement()
        {
            lock (store.Gate)
                return new XElement("Settings", store.Settings.Select(s => new XElement("Setting", new XElement("Name", s.Key), new XElement("Value", s.Value))));
        }

        /// <summary>The account's client certificate as the client opens it: SSLTunnelCertHash under the short MD5 of the
        /// password (Utilities.Crypter.ShortMD5), SSLTunnelCert under the CertKey a single sign-on client sends, else the same.</summary>
        private static XElement ServerInfo(Account a, string certKey)
        {
            var c = a.ClientCertificate ?? (a.ClientCertificate = Certificate.Issue("CN=" + a.Email)).Value;
            string hash;
            using (var md5 = System.Security.Cryptography.MD5.Create())
                hash = string.Concat(md5.ComputeHash(System.Text.Encoding.UTF8.GetBytes(a.Password)).Select(b => b.ToString("x2"))).Substring(0, 30);
            string Pfx(string password) => Convert.ToBase64String(Certificate.Pfx(c.Keys, c.Certificate, a.Email, password));
            return new XElement("ServerInfo", new XElement("SSLTunnelCert", Pfx(string.IsNullOrWhiteSpace(certKey) ? hash : certKey)), new XElement("SSLTunnelCertHash", Pfx(hash)));
        }

        private Account Caller(NameValueCollection f) => store.ByToken(f["Token"]) ?? throw new Fail(NotLoggedIn, "Not logged in");

        /// <summary>The caller's permission on the workspace; a workspace the caller has none on is not found.</summary>
        private Permission CallerPermission(Workspace ws, NameValueCollection f) => store.PermissionOf(ws, Caller(f)) ?? throw new Fail(FileserverNotFound, "Fileserver not found");

        private string FreeLabel(string label)
        {
            label = (label ?? "").Trim();
            if (!LabelRule.IsMatch(label)) throw new Fail(InvalidFileserverLabel, "Invalid fileserver label");
            if (store.ByLabel(label) != null) throw new Fail(FileserverLabelExists, "Fileserver label exists");
            return label;
        }

        private XElement Element(Workspace w, string baseUrl, bool extended) =>
            new XElement("Fileserver", new XElement("Name", w.Name), new XElement("Label", w.Label), new XElement("Type", "Workspace"),
                new XElement("StorageApiUrl", baseUrl + "/storage/api.php"), new XElement("InstallStatus", "Installed"),
                new XElement("Quota", store.QuotaMB), new XElement("QuotaWarningLevel", store.QuotaMB * 9 / 10),
                new XElement("SendUserList", w.Permissions.Count > 1), new XElement("OwnerEmail", w.OwnerEmail),
                new XElement("OpenEmail2Folder", false), new XElement("WebDAVUrl", baseUrl + "/webdav/" + w.Name), extended ? new XElement("Size", w.Size) : null);
    }
}
