// Stand-in for the EMIS PatientAccess COM interop (EM_PACC), which only exists on a machine with
// the EMIS client installed. It keeps sessions in memory and takes its accounts from the
// environment variable EM_PACC_ACCOUNTS ("user:password;user:password"). Statuses: "1" success,
// "2" unauthorised.
using System;
using System.Collections.Generic;
using System.Linq;

namespace EM_PACC
{
    public interface IPatientAccessEMISWebV4_1
    {
        void InitializeWithID(int mode, string ip, string uci, string volumeGroup, string db, string supplierId,
            out object retrievedRows, out object returnStatus, out object encryptionKey, out object sessionId,
            out object statusText, out object status, out object moreInformation);
        void Logon(string sessionId, string username, string password, out object logonSessionId, out object returnStatus, out object status);
        void GetBookedPatients(string sessionId, int minutes, int interval, out object retrievedRows, out object returnStatus, out object status);
    }

    public class PatientAccessEMISWebV4_1Class : IPatientAccessEMISWebV4_1
    {
        private readonly HashSet<string> _initialisedSessions = new HashSet<string>();
        private readonly HashSet<string> _logonSessions = new HashSet<string>();

        public void InitializeWithID(int mode, string ip, string uci, string volumeGroup, string db, string supplierId,
            out object retrievedRows, out object returnStatus, out object encryptionKey, out object sessionId,
            out object statusText, out object status, out object moreInformation)
        {
            retrievedRows = null;
            encryptionKey = null;
            moreInformation = null;
            sessionId = null;
            var missing = new[] { ("ip", ip), ("db", db), ("supplier id", supplierId) }
                .Where(field => string.IsNullOrEmpty(field.Item2)).Select(field => field.Item1).ToArray();
            if (missing.Length > 0)
            {
                statusText = "Missing " + string.Join(", ", missing);
                status = returnStatus = "2";
                return;
            }
            var newSessionId = Guid.NewGuid().ToString();
            lock (_initialisedSessions)
            {
                _initialisedSessions.Add(newSessionId);
            }
            sessionId = newSessionId;
            statusText = string.Empty;
            status = returnStatus = "1";
        }

        public void Logon(string sessionId, string username, string password, out object logonSessionId, out object returnStatus, out object status)
        {
            logonSessionId = null;
            status = returnStatus = "2";
            var accounts = (Environment.GetEnvironmentVariable("EM_PACC_ACCOUNTS") ?? string.Empty).Split(';');
            lock (_initialisedSessions)
            {
                if (sessionId == null || !_initialisedSessions.Contains(sessionId) || !accounts.Contains(username + ":" + password))
                {
                    return;
                }
                var newLogonSessionId = Guid.NewGuid().ToString();
                _logonSessions.Add(newLogonSessionId);
                logonSessionId = newLogonSessionId;
            }
            status = returnStatus = "1";
        }

        public void GetBookedPatients(string sessionId, int minutes, int interval, out object retrievedRows, out object returnStatus, out object status)
        {
            lock (_initialisedSessions)
            {
                var loggedOn = sessionId != null && _logonSessions.Contains(sessionId);
                retrievedRows = loggedOn ? "<Appointments />" : null;
                status = returnStatus = loggedOn ? "1" : "2";
            }
        }
    }
}
