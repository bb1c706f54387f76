/*
 * The collections the database operations pass records and parameters in: DataRecord keeps named
 * values in the order they were put, RecordEnumerator walks its keys, and ObjectList is a plain
 * list of objects.
 */
namespace DataAccess
{
    using System;
    using System.Collections;
    using System.Collections.Specialized;

    public class DataRecord : OrderedDictionary
    {
        public void Put(Object key, Object value) { this[key] = value; }

        public Object Get(Object key) { return this[key]; }

        public void put(Object key, Object value) { Put(key, value); }

        public Object get(Object key) { return this[key]; }

        public bool ContainsKey(Object key) { return Contains(key); }

        /// <summary>Walks the keys in the order they were put.</summary>
        public RecordEnumerator Iterator() { return new RecordEnumerator(Keys); }

        public RecordEnumerator keys() { return Iterator(); }
    }

    public class RecordEnumerator
    {
        private readonly ArrayList keys;
        private int next;

        public RecordEnumerator(ICollection keys) { this.keys = new ArrayList(keys); }

        public bool HasNext() { return next < keys.Count; }

        public Object Next() { return keys[next++]; }

        public bool hasMoreElements() { return HasNext(); }

        public Object nextElement() { return Next(); }
    }

    public class ObjectList : ArrayList
    {
        public int Size() { return Count; }

        public Object Get(int index) { return this[index]; }
        /// <summary>The last element.</summary>
        public Object Last() { return this[Count - 1]; }
        /// <summary>Replaces the element at index.</summary>
        public void Set(Object value, int index) { this[index] = value; }
        public void Remove(int index) { RemoveAt(index); }
    }

    /// <summary>Parameter value types, by the codes DbConst gives them.</summary>
    public static class SBDbType
    {
        public const int String = 1;
        public const int Integer = 2;
        public const int Float = 3;
        public const int Blob = 7;
    }
}
