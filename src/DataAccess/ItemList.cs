/*
 * The list and map types the SQL engine passes around: ItemList is a List with the engine's
 * accessor names, KeyedCache (and LookupMap, the same map) keeps keys in insertion order, and their
 * enumerators are disposable so callers can walk them in a using block.
 */
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;

namespace DataAccess {
  public class ItemList<T> : List<T> {
    public ItemList() { }
    public ItemList(IEnumerable<T> items) : base(items) { }
    public int Size() { return Count; }
    public int GetCount() { return Count; }
    public T Get(int index) { return this[index]; }
    public ItemEnumerator<T> Iterator() { return new ItemEnumerator<T>(this); }
    public ColumnEnumerator<T> Enumerate() { return new ColumnEnumerator<T>(this); }
  }

  public class ItemEnumerator<T> : IEnumerator<T> {
    private readonly IList<T> items;
    private int index = -1;
    public ItemEnumerator(IList<T> items) { this.items = items; }
    public T Current { get { return items[index]; } }
    object IEnumerator.Current { get { return Current; } }
    public bool MoveNext() { return ++index < items.Count; }
    public void Reset() { index = -1; }
    public void Dispose() { }
  }

  public class ColumnEnumerator<T> : ItemEnumerator<T> {
    public ColumnEnumerator(IList<T> items) : base(items) { }
  }

  /// <summary>Enumerates its entries as DictionaryEntry, in the order the keys were first put.</summary>
  public class KeyedCache<K, V> : IEnumerable {
    private readonly OrderedDictionary entries = new OrderedDictionary();
    public int Count { get { return entries.Count; } }
    public bool ContainsKey(K key) { return entries.Contains(key); }
    public void Put(K key, V value) { entries[key] = value; }
    public void Add(K key, V value) { Put(key, value); }
    public V this[K key] { get { return Get(key); } set { Put(key, value); } }
    public V Get(K key) { return entries.Contains(key) ? (V)entries[key] : default(V); }
    public void Remove(K key) { entries.Remove(key); }
    public RecordEnumerator Iterator() { return new RecordEnumerator(entries.Keys); }
    public IEnumerator GetEnumerator() { return entries.GetEnumerator(); }
  }

  public class LookupMap<K, V> : KeyedCache<K, V> { }
}
