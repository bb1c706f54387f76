/*
 * The error Qbconnector raises when its connector fails: the connector's code and description,
 * and the connector's exception as the inner one.
 */
namespace System.Data.RSSBus.QuickBooks {
    public class QuickBooksException : Exception {
        public QuickBooksException(int code, string message) : this(code, message, null) {}

        public QuickBooksException(int code, string message, Exception inner) : base(message, inner) {
            Code = code;
        }

        public int Code { get; private set; }
    }
}
