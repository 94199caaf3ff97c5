// Stand-in for the WebSocket members of the private websocket-sharp fork that WebSocketSharp-netstandard 1.0.1 lacks:
// ExtraHeaders (headers added to the opening handshake), CheckConnectionActivity() and SetProxy(ProxySettings).
// Written from 038 OutClient; everything else is the served package's WebSocket.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading;

namespace WebSocketSharp
{
    public static class WebSocketExtras
    {
        private class State
        {
            public Dictionary<string, string> Headers;
            public long Received;
            public long Checked;
        }

        private static readonly ConditionalWeakTable<WebSocket, State> States = new ConditionalWeakTable<WebSocket, State>();

        // The stock client writes its handshake headers from private fields only; the Origin value is written as is,
        // so the extra headers ride on it as further header lines.
        private static readonly FieldInfo OriginField = typeof(WebSocket).GetField("_origin", BindingFlags.Instance | BindingFlags.NonPublic);

        private static State GetState(WebSocket ws) => States.GetValue(ws, w =>
        {
            var state = new State();
            w.OnMessage += (s, e) => Interlocked.Increment(ref state.Received);
            return state;
        });

        extension(WebSocket ws)
        {
            public Dictionary<string, string> ExtraHeaders
            {
                get => GetState(ws).Headers;
                set
                {
                    GetState(ws).Headers = value;
                    var lines = (value ?? new Dictionary<string, string>()).Select(h => h.Key + ": " + h.Value);
                    OriginField.SetValue(ws, value == null || value.Count == 0 ? null : string.Join("\r\n", new[] { "null" }.Concat(lines)));
                }
            }

            /// <summary>True when the socket is open and a message came in since the previous check.</summary>
            public bool CheckConnectionActivity()
            {
                var state = GetState(ws);
                var received = Interlocked.Read(ref state.Received);
                var active = received != Interlocked.Exchange(ref state.Checked, received);
                return ws.ReadyState == WebSocketState.Open && active;
            }

            public void SetProxy(ProxySettings settings)
            {
                if (settings == null || settings.Method == ProxyMethods.None)
                    return;
                if (settings.Method != ProxyMethods.HTTP)
                    throw new NotSupportedException("websocket-sharp connects through HTTP proxies only, not " + settings.Method);
                var host = settings.Host.Contains("://") ? settings.Host : "http://" + settings.Host;
                ws.SetProxy(host + ":" + settings.Port, settings.User, settings.Password);
            }
        }
    }
}
