/*
 * The error the data access code raises for bad input and failed database work.
 */
namespace DataAccess
{
    using System;

    public class DataAccessException : Exception
    {
        public DataAccessException(String message) : base(message) { }

        /// <summary>Wraps another error, keeping its message.</summary>
        public DataAccessException(Exception inner) : base(inner.Message, inner) { }
    }
}
