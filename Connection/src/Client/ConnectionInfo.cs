// Connection core: what a client connection needs to reach the sync server (written from its users 025, 065, 038, 061).
using System;
using System.Collections.Generic;

namespace Connection.Client
{
    public class ConnectionInfo
    {
        public string Hostname { get; set; }
        public int Port { get; set; }
        public int KeepAliveSeconds { get; set; }
        public List<string> AuthTokens { get; set; }
        public Version ClientVersion { get; set; }
        public Guid LocationId { get; set; }
        public string LocationName { get; set; }
        public Proxy.ProxySettings ProxySettings { get; set; }
    }
}
