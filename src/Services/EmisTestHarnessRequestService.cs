/*
 * Drives a COM patient-access connection for a test harness. Authorise initialises the connection,
 * logs on and keeps the returned session id, and GetBookedPatients uses that id to fetch booked
 * appointments as a string. IsAuthenticated only reports whether a session id is held.
 * GetBookedPatients clears the id on an unauthorised status, so the caller must Authorise again.
 * The COM object is created in the constructor, so construction fails when it is unavailable.
 */
using ApplicationManager.Models;
using EM_PACC;
using Integrate.SharedFunctions;
using Integrate.SharedFunctions.Exceptions;
using System;
using System.Linq;

namespace ApplicationManager.Services
{
    class EmisTestHarnessRequestService
    {
        private Log _log;
        private IPatientAccessEMISWebV4_1 _emisConnection;
        /// <summary>
        /// Null until a logon returns a non-empty session id, and reset to null on an unauthorised
        /// response.
        /// </summary>
        private string _sessionId;

        public EmisTestHarnessRequestService(Log log)
        {
            _log = log;
            _emisConnection = new PatientAccessEMISWebV4_1Class();
        }
        public bool IsAuthenticated()
        {
            return !string.IsNullOrEmpty(_sessionId);
        }
        public string GetBookedPatients()
        {
            _log.LogMessage($"{nameof(EmisTestHarnessRequestService)} : {nameof(GetBookedPatients)}", $"Requesting appointments");
            
            _emisConnection.GetBookedPatients(_sessionId, 1440, 60, out object retrievedRows, out object returnStatus, out object status);
            // An unparsable status becomes 0 and falls to the error branch, together with any
            // status other than 1, 2 or 3.
            int.TryParse(((string)status), out var statusAsInt);
            // Status 2 drops the session so that IsAuthenticated turns false; statuses 1 and 3
            // both return the rows.
            if (statusAsInt == 2)
            {
                _log.LogError($"{nameof(EmisTestHarnessRequestService)} : {nameof(GetBookedPatients)}", $"Unauthorised");
                _sessionId = null;
                return null;
            }

            if (statusAsInt == 1 || statusAsInt == 3)
            {
                var appointments = (string)retrievedRows;
                _log.DebugLogMessage($"{nameof(EmisTestHarnessRequestService)} : {nameof(GetBookedPatients)}", $"Retrieved booked appointments from Emis");
                return appointments;
            }
            else
            {
                _log.LogError($"{nameof(EmisTestHarnessRequestService)} : {nameof(GetBookedPatients)}", $"Emis threw an exception with status {status}");
            }
            return null;

        }
        public bool Authorise(EmisCredentials credentials)
        {
            try
            {
                _emisConnection.InitializeWithID(2, credentials.Ip, credentials.Uci, credentials.VolumeGroup, credentials.Db, credentials.SupplierId, out object retrievedRows, out object returnStatus, out object encryptionKey, out object sessionId, out object statusText, out var status, out object moreInformation);
                string statusTextAsString = (string)statusText;
                // Any non-empty status text aborts with PmsAuthenticationException, as does a
                // numeric status other than 1 or 4; a non-numeric status skips the check.
                if (!string.IsNullOrEmpty(statusTextAsString))
                {
                    throw new PmsAuthenticationException(statusTextAsString);
                }
                if (int.TryParse(status.ToString(), out var statusAsInt))
                {
                    if (statusAsInt != 1 && statusAsInt != 4)
                    {
                        throw new PmsAuthenticationException($"Initialise request failed with status: {status}");
                    }
                }
                _emisConnection.Logon((string)sessionId, credentials.Username, credentials.Password, out object logonSessionId, out object returnStatus2, out object status2);
                string statusTextAsString2 = (string)statusText;
                if (!string.IsNullOrEmpty(statusTextAsString2))
                {
                    throw new PmsAuthenticationException(statusTextAsString2);
                }
                // The logon must report status 1 whenever its status is numeric.
                if (int.TryParse(status2.ToString(), out var statusAsInt2))
                {
                    if (statusAsInt2 != 1)
                    {
                        throw new PmsAuthenticationException($"Logon request failed with status: {status2}");
                    }
                }
                // The stored session id is replaced only by a non-empty value; otherwise any
                // earlier id is kept.
                if (!string.IsNullOrEmpty((string)logonSessionId))
                {
                    _sessionId = (string)logonSessionId;
                }
            }
            catch (PmsAuthenticationException ex)
            {
                _log.LogError($"{nameof(EmisTestHarnessRequestService)} : {nameof(Authorise)}", $"Emis threw an exception when attempting to authenticate connection. Exception: {ex}");
                return false;
            }
            catch (Exception ex)
            {
                _log.LogError($"{nameof(EmisTestHarnessRequestService)} : {nameof(Authorise)}", $"Unknown exception thrown when attempting to authenticate connection. Exception: {ex}");
                return false;
            }

            return true;
        }
    }
}
