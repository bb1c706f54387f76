/*
 * The small containers the parser and the Info texts are built with: a last-in first-out stack of
 * values, and a text builder.
 */
namespace DataAccess
{
    using System;
    using System.Collections.Generic;
    using System.Text;

    public class ValueStack
    {
        private readonly Stack<Object> items = new Stack<Object>();

        /// <summary>Pushes a value.</summary>
        public void Push(Object value) { items.Push(value); }

        /// <summary>Pops the top value.</summary>
        public Object Pop() { return items.Pop(); }

        /// <summary>The number of values held.</summary>
        public int Size() { return items.Count; }
    }

    public class InfoBuilder
    {
        private readonly StringBuilder text = new StringBuilder();

        public InfoBuilder Append(Object value) { text.Append(value); return this; }

        /// <summary>The length so far.</summary>
        public int Length() { return text.Length; }

        public String Build() { return text.ToString(); }

        public override String ToString() { return text.ToString(); }
    }
}
