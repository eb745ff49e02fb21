/*
 * Walks the values of the owning dictionary's registry key, yielding each as a deserialized T. It
 * takes the list of names when it is created, then reads each value only when Current is fetched.
 */
using System;
using System.Collections.Generic;
using System.Collections;

namespace TORLANOR.ThermaPalm
{
  public partial class TPBPDictionary<T>
  {
    public class TPBPDictionaryEnumerator : IEnumerator<T>
    {
      private TPBPDictionary<T> _master;
      string[] entries;
      private int position;

      public TPBPDictionaryEnumerator(TPBPDictionary<T> master)
      {
        _master = master;
        // A snapshot of the names; values added later are not visited, and one deleted later fails
        // when it is read.
        entries = _master._regKey.GetValueNames();
        position = 0;
      }

      #region IEnumerator<T> Members

      public T Current
      {
        get
        {
          T item = new T();
          // position is one past the current entry, because MoveNext increments before the bounds check.
          string data = (string)_master._regKey.GetValue(entries[position-1]);
          // A stored string equal to "Default", or one of length 0 or 1, yields default(T) instead
          // of an item.
          if (data.CompareTo("Default") == 0) return default(T);
            if (data.Length > 1)
            {
              item.DeSerialize((string)_master._regKey.GetValue(entries[position-1]));
              return item;
            }
            else return default(T);
        }
      }

      #endregion

      #region IDisposable Members

      public void Dispose()
      {
        Dispose(true);
        GC.SuppressFinalize(this);
      }

      /// <summary>
      /// The enumerator holds no resource of its own, so there is nothing to release.
      /// </summary>
      protected virtual void Dispose(bool managed)
      { }
      #endregion

      #region IEnumerator Members

      object IEnumerator.Current
      {
        get { return Current; }
      }

      public bool MoveNext()
      {
        position++;
        // With n names, MoveNext returns true n times, leaving position at 1 to n.
        if (position > entries.GetLength(0)) return false;
        else return true;
      }

      public void Reset()
      {
        // Zero puts enumeration back before the first name, so the next MoveNext starts over.
        position = 0;
      }
      #endregion
    }
  }
}
