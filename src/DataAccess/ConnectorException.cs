/*
 * The error the QuickBooks connector reports: a numeric code (tQ) and a description (tD).
 */
using System;

namespace DataAccess
{
    public class ConnectorException : Exception
    {
        private readonly int code;

        public ConnectorException(int code, string description) : base(description)
        {
            this.code = code;
        }

        public int tQ() { return code; }

        public string tD() { return Message; }
    }
}
