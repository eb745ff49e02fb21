/*
 * Keeps items of T as string values in a current-user registry key, one subkey per T's Type, with
 * each value named by a decimal integer and holding the text from item.Serialize(). Reads build a
 * fresh T and call DeSerialize on the stored string, so nothing is cached in memory. Dictionary,
 * generic list, non-generic list and collection views all act on the same values, and most members
 * forward to the IList<T> indexer, ICollection<T>.Add or Remove(int). The constructor opens the
 * key, and Dispose or the finalizer closes it, after which _regKey is null for every member that
 * reads it.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using Microsoft.Win32;

namespace TORLANOR.ThermaPalm
{
  [CLSCompliant(false)]
  public partial class TPBPDictionary<T> : IDictionary<int, T>, IList<T>, IList, ICollection, IDisposable 
    where T: TransferItemsBase, new()
  {
    /// <summary>
    /// The only state; two instances with the same T open the same subkey and see each other's
    /// writes at once.
    /// </summary>
    private RegistryKey _regKey;

    #region IList Members

    /// <summary>
    /// Only the exact type T passes the check, so instances of subclasses are rejected. The value
    /// returned is the item's OID, not the value name that Add assigns.
    /// </summary>
    int IList.Add(object value)
    {
      // A null value throws NullReferenceException here, before the type check.
      if (value.GetType() == typeof(T))
      {
        ((ICollection<T>)this).Add((T)value);
        T holder = (T)value;
        return (int)holder.OID;
      }
      else
      {
        // This T is built only to read its Type for the message.
        T temp = new T();
        throw new ArgumentException("Objects of type " + value.GetType().ToString() + " cannot be added to this " + temp.Type.ToString() + " dictionary");
      }
    }

    void IList.Clear()
    {
      this.Clear();
    }

    bool IList.Contains(object value)
    {
      if (value.GetType() == typeof(T))
      {
        return ((ICollection<T>)this).Contains((T)value);
      }
      else
      {
        T temp = new T();
        throw new ArgumentException("Objects of type " + value.GetType().ToString() + " cannot be contained in this " + temp.Type.ToString() + " dictionary");
      }
    }

    int IList.IndexOf(object value)
    {
      if (value.GetType() == typeof(T))
      {
        // A match yields the item's OID, not a position.
        return this.IndexOf((T)value);
      }
      else
      {
        T temp = new T();
        throw new ArgumentException("Objects of type " + value.GetType().ToString() + " cannot be contained in this " + temp.Type.ToString() + " dictionary");
      }
    }

    void IList.Insert(int index, object value)
    {
      if (value.GetType() == typeof(T))
      {
        this.Insert(index, (T)value);
      }
      else
      {
        T temp = new T();
        throw new ArgumentException("Objects of type " + value.GetType().ToString() + " cannot be inserted into this " + temp.Type.ToString() + " dictionary");
      }
    }

    bool IList.IsFixedSize
    {
      get { return false; }
    }

    public bool IsFixedSize
    {
      // Forwards to the explicit IList member.
      get { return ((IList)this).IsFixedSize; }
    }
    bool IList.IsReadOnly
    {
      get { return false; }
    }

    void IList.Remove(object value)
    {
      if (value.GetType() == typeof(T))
      {
        ((ICollection<T>)this).Remove((T)value);
      }
      else
      {
        T temp = new T();
        throw new ArgumentException("Objects of type " + value.GetType().ToString() + " cannot be removed from this " + temp.Type.ToString() + " dictionary");
      }
    }

    void IList.RemoveAt(int index)
    {
      this.RemoveAt(index);
    }

    object IList.this[int index]
    {
      get
      {
        return this[index];
      }
      set
      {
        if (value.GetType() == typeof(T))
        {
          this[index] = (T)value;
        }
        else
        {
          T temp = new T();
          throw new ArgumentException("Objects of type " + value.GetType().ToString() + " cannot be set into this " + temp.Type.ToString() + " dictionary");
        }
      }
    }

    #endregion

    #region Constructors/Finalizers

    public TPBPDictionary()
      : base()
    {
      T temp = new T();
      // CreateSubKey opens the subkey if it exists and creates it otherwise, so items persist
      // between runs.
      _regKey = Registry.CurrentUser.CreateSubKey(@"Software\TORLANOR Ltd\ThermaPalm Basic+\" + temp.Type.ToString());
    }

    ~TPBPDictionary()
    {
      // The finalizer passes false, but Dispose(bool) closes the key whatever the flag.
      Dispose(false);
    }

    protected virtual void Dispose(bool disposing)
    {
      // Nulling the field after Close makes a second Dispose do nothing.
      if (_regKey != null)
      {
        _regKey.Close();
        _regKey = null;
      }
    }

    #endregion

    #region ICollection<T> Members

    void ICollection<T>.Add(T item)
    {
      // The new name is the highest existing numeric name plus one: names "1", "2", "5" give "6",
      // and an empty key gives "1". Gaps left by removals are not reused. A name that is not an
      // integer makes int.Parse throw FormatException.
      int keyNum = 0;
      string[] keys = _regKey.GetValueNames();
      foreach (string key in keys)
      {
        if (int.Parse(key) > keyNum) keyNum = int.Parse(key);
      }

      _regKey.SetValue((keyNum + 1).ToString(), item.Serialize(), RegistryValueKind.String);
    }

    void ICollection<T>.Clear()
    {
      // Deletes every value but leaves the subkey itself in place.
      string[] keys = _regKey.GetValueNames();
      foreach (string key in keys)
      {
        _regKey.DeleteValue(key);
      }
    }

    bool ICollection<T>.Contains(T item)
    {
      // Add names values by counter, not by OID, so the stored items are searched for the OID.
      foreach (KeyValuePair<int, T> pair in (IEnumerable<KeyValuePair<int, T>>)this)
        if (pair.Value != null && pair.Value.OID == item.OID) return true;
      return false;
    }

    void ICollection<T>.CopyTo(T[] array, int arrayIndex)
    {
      // Items are written in GetValueNames order starting at arrayIndex. An array with too little
      // room throws IndexOutOfRangeException part way through.
      int index = 0;
      string[] keys = _regKey.GetValueNames();
      foreach (string key in keys)
      {
        T newT = new T();
        newT.DeSerialize((string)_regKey.GetValue(key));
        array[arrayIndex + index] = newT;
        index++;
      }
    }

    int ICollection<T>.Count
    {
      get
      {
        // Counts every value in the subkey, whatever its name or contents.
        return _regKey.ValueCount;
      }
    }

    bool ICollection<T>.IsReadOnly
    {
      get
      {
        return false;
      }
    }

    /// <summary>
    /// Deletes the value holding an item with the same OID (Add names values by counter, not by
    /// OID) and reports true whether or not such a value existed.
    /// </summary>
    bool ICollection<T>.Remove(T item)
    {
      foreach (KeyValuePair<int, T> pair in (IEnumerable<KeyValuePair<int, T>>)this)
        if (pair.Value != null && pair.Value.OID == item.OID) return ((IDictionary<int, T>)this).Remove(pair.Key);

      return true;
    }

    #endregion

    #region IEnumerable<T> Members
    IEnumerator<T> IEnumerable<T>.GetEnumerator()
    {
      // The enumerator takes its list of names when it is created here.
      return new TPBPDictionaryEnumerator(this);
    }

    public IEnumerator GetEnumerator()
    {
      return new TPBPDictionaryEnumerator(this);
    }

    #endregion

    #region IDictionary<int, T> Members


    /// <summary>
    /// Stores the item as Add does, but under the given key, so the key finds it again.
    /// </summary>
    public void Add(int key, T value)
    {
      ((IList<T>)this)[key] = value;
    }

    public bool ContainsKey(int key)
    {
      // The int is looked up as the value name in decimal, not as an OID.
      return (_regKey.GetValue(key.ToString()) != null);
    }

    public ICollection<int> Keys
    {
      get
      {
        List<int> list = new List<int>();

        string[] keys = _regKey.GetValueNames();
        foreach (string key in keys)
        {
          // Each value is read as a T and its OID listed.
          T item = new T();
          item.DeSerialize((string)_regKey.GetValue(key));

          list.Add((int)item.OID);
        }
        return list;
      }
    }

    public bool Remove(int key)
    {
      // Passing false means a missing name is ignored, so the method reports true either way.
      _regKey.DeleteValue(key.ToString(), false);

      return true;
    }

    public bool TryGetValue(int key, out T value)
    {
      // A key that exists can still produce default(T) when its stored string is empty, because
      // the indexer treats that as no item.
      if (((IDictionary<int, T>)this).ContainsKey(key))
      {
        value = this[key];
        return true;
      }
      else
      {
        value = default(T);
        return false;
      }
    }

    public ICollection<T> Values
    {
      get
      {
        List<T> list = new List<T>();

        // Items come back in GetValueNames order, each deserialized fresh.
        string[] keys = _regKey.GetValueNames();
        foreach (string key in keys)
        {
          T newT = new T();
          newT.DeSerialize((string)_regKey.GetValue(key));
          list.Add(newT);
        }
        return list;
      }
    }

    /// <summary>
    /// The key here is the registry value name, not an OID.
    /// </summary>
    public T this[int key]
    {
      get
      {
        return ((IList<T>)this)[key];
      }
      set
      {
        ((IList<T>)this)[key] = value;
      }
    }

    #endregion

    #region ICollection<KeyValuePair<int,T>> Members

    public void Add(KeyValuePair<int, T> item)
    {
      this.Add(item.Key, item.Value);
    }

    public void Clear()
    {
      ((ICollection<T>)this).Clear();
    }

    public bool Contains(KeyValuePair<int, T> item)
    {
      // Only the key is checked; item.Value plays no part.
      return (_regKey.GetValue(item.Key.ToString()) != null);
    }

    public void CopyTo(KeyValuePair<int, T>[] array, int arrayIndex)
    {
      throw new System.MissingMethodException("The method or operation is not implemented.");
    }

    public int Count
    {
      get
      {
        return _regKey.ValueCount;
      }
    }

    public bool IsReadOnly
    {
      get
      {
        return false;
      }
    }

    /// <summary>
    /// Removes by key alone, without comparing the stored value.
    /// </summary>
    public bool Remove(KeyValuePair<int, T> item)
    {
      ((IList<T>)this).RemoveAt(item.Key);

      return true;
    }

    #endregion

    #region IEnumerable<KeyValuePair<int,T>> Members

    IEnumerator<KeyValuePair<int, T>> IEnumerable<KeyValuePair<int, T>>.GetEnumerator()
    {
      // Being an iterator, this reads the names only when enumeration starts. Each name is then
      // parsed and its item read through the IList<T> indexer, so a name that is not an integer
      // throws FormatException.
      string[] keys = _regKey.GetValueNames();
      foreach (string key in keys)
      {
        int keyNum = int.Parse(key);
        yield return new KeyValuePair<int, T>(keyNum, ((IList<T>)this)[keyNum]);
      }
    }

    #endregion

    #region IDisposable Members

    public void Dispose()
    {
      Dispose(true);
      GC.SuppressFinalize(this);
    }

    #endregion

    #region IList<T> Members

    public int IndexOf(T item)
    {
      // Returns the OID rather than a position, and -1 when no stored item has that OID.
      if (((ICollection<T>)this).Contains(item)) return (int)item.OID;
      else return -1;
    }

    /// <summary>
    /// The index is ignored; the item goes under the next counter name, as in Add.
    /// </summary>
    public void Insert(int index, T item)
    {
      ((ICollection<T>)this).Add(item);
    }

    /// <summary>
    /// The index is the value name to delete.
    /// </summary>
    public void RemoveAt(int index)
    {
      ((IDictionary<int, T>)this).Remove(index);
    }

    /// <summary>
    /// The index is used as the value name.
    /// </summary>
    T IList<T>.this[int index]
    {
      get
      {
        T item = new T();
        string data = (string)_regKey.GetValue(index.ToString());
        // A missing value and an empty string both give default(T). A stored value that is not a
        // string throws InvalidCastException at the cast.
        if (data == null) return default(T);
        if (data.Length > 0)
        {
          item.DeSerialize(data);
          return item;
        }
        else return default(T);
      }
      // Replaces (or creates) the value named by index.
      set
      {
        _regKey.SetValue(index.ToString(), value.Serialize(), RegistryValueKind.String);
      }
    }

    #endregion

    #region ICollection Members

    /// <summary>
    /// Casting to T[] throws InvalidCastException for any other array type.
    /// </summary>
    public void CopyTo(Array array, int index)
    {
      ((ICollection<T>)this).CopyTo((T[])array, index);
    }

    int ICollection.Count
    {
      get
      {
        return ((ICollection<T>)this).Count;
      }
    }

    public bool IsSynchronized
    {
      get
      {
        return false;
      }
    }

    public object SyncRoot
    {
      // Locking is left to callers through this object.
      get { return this; }
    }

    #endregion
  }
}
