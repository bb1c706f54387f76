/*
 * The error the QuickBooks connector reports: a numeric code and a description.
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

        public int GetCode() { return code; }

        public string GetDescription() { return Message; }
    }
}
