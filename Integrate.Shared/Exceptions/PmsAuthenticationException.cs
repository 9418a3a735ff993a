using System;

namespace Integrate.SharedFunctions.Exceptions
{
    /// <summary>
    /// Raised when a PMS refuses to authenticate a connection.
    /// </summary>
    public class PmsAuthenticationException : Exception
    {
        public PmsAuthenticationException(string message) : base(message)
        {
        }
    }
}
