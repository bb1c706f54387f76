/*
 * Holds small helpers: a connection test that reports its outcome as a context output, and number
 * and string helpers.
 */
using System;
using MelmeTro;

namespace DataAccess {
  internal class ConnectionTester {
    /*
     *  Internal Utilities.
     *  testconnection is used for testing connections
     */
    public static void TestConnection(ConnectionHolder conn, MIRORELContext context, string connString) {
      bool failWithError = false;
      string retVal = "false";
      ConnectionBase wrapper = null;
      try {
        // The failwitherror input is read first, so an exception from GetConnection itself is
        // rethrown too when it is set.
        failWithError = MIRORELUtils.GetAsBool(context.GetInput("failwitherror"));
        wrapper = QueryHelper.GetConnection(connString, context);
        conn.AddWrapper(wrapper);
        wrapper.Open();
        wrapper.Close();
        retVal = "true";
      }
      catch(Exception e) {
        if(failWithError) {
          throw new MIRORELException("testconnection", e.Message);
        }
      } finally {
        // This is set in finally, so result is written as true or false even when the failure is
        // rethrown; errors while disposing are ignored.
        context.SetOutput("result", retVal);
        try {
          if (wrapper != null) {
            wrapper.Dispose();
          }
        } catch(Exception) { }
      }
    }
  }

  internal class ValueHelpers {
    public static bool IsNullOrEmpty(string value) {
      return (value == null || value.Length <= 0);
    }

    public static double ParseDoubleOrDefault(string value, double defaultval) {
      double retval;

      if (IsNullOrEmpty(value)) {
        return defaultval;
      }
      else {
        // An unparsable string throws instead of falling back, so abc fails while an empty string
        // returns defaultval; TryParse here uses the current culture.
        if (!double.TryParse(value, out retval)) {
          throw new Exception("Error parsing double value [" + value + "].");
        }
        else {
          return retval;
        }
      }
    }

    public static string ToStringOrEmpty(object value) {
      if (value == null) {
        return "";
      }
      else {
        return value.ToString();
      }
    }
  }
}
