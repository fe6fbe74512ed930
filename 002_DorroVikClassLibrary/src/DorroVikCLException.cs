using System;

namespace DorroVikClassLibrary
{
    /// <summary>
    /// Thrown by the log-report engine when a report cannot be made; the message says what went
    /// wrong and names the path concerned.
    /// </summary>
    public class DorroVikCLException : Exception
    {
        public DorroVikCLException(string message, Exception innerException = null)
            : base(message, innerException)
        {
        }
    }
}
