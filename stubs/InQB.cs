/*
 * Stand-in for the QuickBooks connector of the nsoftware.InQB library, which no registry serves.
 * The real connector is a server that takes remote clients' requests and relays them to the
 * QuickBooks program; this one only keeps the settings and users that Qbconnector gives it.
 */
using System;
using System.Collections.Generic;

namespace nsoftware.InQB
{
    /// <summary>The connector's callbacks, one per Qbconnector event.</summary>
    public interface IEQBConnectorEvents
    {
        void t(string userName, int code, string password, string qbConnectionString, bool[] valid);
        void G(string connectionId, int statusCode, string description);
        void a(string address, int port, bool[] accept);
        void Q(string connectionId, int statusCode, string description);
        void tP(int errorCode, string description);
        void D(string connectionId, string field, string value);
        void c(string connectionId, int requestType, string url);
        void o(string connectionId, int statusCode, string description);
        void S(string connectionId, byte[] certEncoded, string certSubject, string certIssuer, string status, bool[] accept);
        void tV(string connectionId, string message);
        void tZ(string connectionId, string description);
    }

    public class EQBConnector : IDisposable
    {
        private readonly IEQBConnectorEvents events;
        private readonly List<string[]> users = new List<string[]>();
        private readonly Dictionary<string, string> config = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        private int localPort, timeout;
        private bool sslAuthenticateClients, enableSSL, listening;
        private string localHost = "";

        public EQBConnector(IEQBConnectorEvents events) { this.events = events; }

        public int iN() { return localPort; }
        public void JQ(int port) { localPort = port; }
        public bool iJ() { return sslAuthenticateClients; }
        public void JD(bool value) { sslAuthenticateClients = value; }
        public int iR() { return timeout; }
        public void Jc(int seconds) { timeout = seconds; }
        public bool iH() { return enableSSL; }
        public void JF(bool value) { enableSSL = value; }
        public bool iK() { return listening; }
        public void JG(bool value) { listening = value; }
        public string ii() { return localHost; }
        public void Ja(string host) { localHost = host ?? ""; }

        /// <summary>No QuickBooks program is reached from here.</summary>
        public bool iU() { return false; }

        /// <summary>Takes the SSL certificate settings; no secure listener is opened.</summary>
        public void D(int storeType, string store, string password, string subject) { }

        public int iS() { return users.Count; }
        public string JW(int index) { return users[index][0]; }
        public void JM(int index) { users.RemoveAt(index); }
        public void SH(string user, string password, string qbConnectionString) { users.Add(new[] { user, password, qbConnectionString }); }

        /// <summary>"name=value" sets a setting and "name" reads it back.</summary>
        public string Jo(string configurationString)
        {
            string[] nv = configurationString.Split(new[] { '=' }, 2);
            if (nv.Length == 2) { config[nv[0].Trim()] = nv[1].Trim(); return ""; }
            string value;
            return config.TryGetValue(nv[0].Trim(), out value) ? value : "";
        }

        public void iY() { }
        public void ix() { listening = false; }
        public void iB() { listening = false; }
        public void Dispose() { listening = false; }
    }
}
