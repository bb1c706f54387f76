/*
 * Decorates another QueryResult so a caller is told about reads and closing. Every call is
 * forwarded to the inner result. onRead runs after each Read that finds a row, and onClose runs on
 * each Close before the inner result is closed.
 */
using System;
using System.Collections.Generic;
using System.Data;
using MelmeTro;

namespace DataAccess
{
    /// <summary>
    /// A wrapper result that invokes callbacks when a row is read and when it is closed.
    /// </summary>
    internal sealed class CallbackDataReader : QueryResult
    {
        private QueryResult inner;
        private Action<TableDataReader> onRead;
        private Action<bool> onClose;

        /// <summary>
        /// Initializes a new instance of the <see cref="CallbackDataReader"/> class.
        /// </summary>
        /// <param name="inner">The wrapped result.</param>
        /// <param name="onRead">Called after each row that was read.</param>
        /// <param name="onClose">Called when the result is closed.</param>
        internal CallbackDataReader(QueryResult inner, Action<TableDataReader> onRead, Action<bool> onClose)
        {
            this.inner = inner;
            this.onRead = onRead;
            this.onClose = onClose;
        }

        /// <summary>
        /// Describes this instance.
        /// </summary>
        /// <returns></returns>
        public override List<RSBItem> GetItems()
        {
            return this.inner.GetItems();
        }

        /// <summary>
        /// Reads the column.
        /// </summary>
        /// <param name="index">The column index.</param>
        /// <returns></returns>
        public override object GetValue(int index)
        {
            return this.inner.GetValue(index);
        }

        /// <summary>
        /// Returns true if there was another Record
        /// </summary>
        /// <returns></returns>
        public override bool HasCurrentRow()
        {
            return this.inner.HasCurrentRow();
        }

        /// <summary>
        /// Reads the next Record if found.
        /// </summary>
        public override bool Read()
        {
            // The callback sees the inner result already positioned on the new row, and it is
            // skipped when Read returns false at the end.
            bool found = this.inner.Read();

            if (found)
            {
                if (this.onRead != null)
                {
                    // Whenever onRead is set, the inner result must be a TableDataReader, or this
                    // cast throws on the first row found.
                    this.onRead((TableDataReader)this.inner);
                }
            }

            return found;
        }

        /// <summary>
        /// Closes this instance.
        /// </summary>
        public override void Close()
        {
            // onClose always receives true and runs while the inner result is still open.
            if (this.onClose != null)
            {
                this.onClose(true);
            }

            this.inner.Close();
        }

        public override DataTable GetSchemaTable()
        {
            return this.inner.GetSchemaTable();
        }

        public override bool HasRows()
        {
            return this.inner.HasRows();
        }
    }
}
