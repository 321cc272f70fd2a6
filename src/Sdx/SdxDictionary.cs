/*
 * Keyed collection of Sdx items in which each entry's key is read by reflection from a named
 * public property of the item on every Add. Lookups, counts and enumeration pass straight through
 * to the inner Dictionary, so a missing key makes the indexer throw, while TryGetValue does not.
 */
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace ResultsExplorer.Sdx
{
  public class SdxDictionary<TKey, TValue> : SdxItem, IEnumerable<KeyValuePair<TKey, TValue>> where TValue : SdxItem
  {
    private readonly Dictionary<TKey, TValue> items = new Dictionary<TKey, TValue>();
    private readonly PropertyInfo keyProperty       = null;

    public SdxDictionary(SdxItem parent, string nodeName, string keyPropertyName) : base(parent, nodeName)
    {
      // keyPropertyName must name a public instance property of TValue, or GetProperty yields null
      // and Add cannot read keys; callers in these files pass names from SdxItem.GetMemberInfo,
      // such as IdPhysical.
      keyProperty = typeof(TValue).GetProperty(keyPropertyName);
    }

    public override string ToString()
    {
      string itemName = typeof(TValue).ToString();
      // Keeps only the text after the last dot, so ResultsExplorer.Sdx.SdxExtreme becomes
      // SdxExtreme and two items print "Count = 2 [SdxExtreme]".
      itemName = itemName.Substring(itemName.LastIndexOf('.') + 1);

      return string.Format("Count = {0} [{1}]", items.Count, itemName);
    }

    #region SdxItem

    public override bool IsValid()
    {
      return true;
    }

    #endregion

    #region IDictionary

    public int Count
    {
      get
      {
        return items.Count;
      }
    }

    public ICollection<TKey> Keys
    {
      get
      {
        return items.Keys;
      }
    }

    public ICollection<TValue> Values
    {
      get
      {
        return items.Values;
      }
    }

    public TValue this[TKey key]
    {
      get
      {
        return items[key];
      }
    }

    /// <summary>
    /// Adds the item under the value of its key property; an item with the same key is replaced.
    /// </summary>
    public void Add(TValue item)
    {
      // The boxed property value is cast to TKey, so for value-type keys the property type must be
      // exactly TKey.
      items[(TKey) keyProperty.GetValue(item, null)] = item;
    }

    public bool ContainsKey(TKey key)
    {
      return items.ContainsKey(key);
    }

    public bool TryGetValue(TKey key, out TValue value)
    {
      return items.TryGetValue(key, out value);
    }

    public IEnumerator<KeyValuePair<TKey, TValue>> GetEnumerator()
    {
      return items.GetEnumerator();
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
      return items.GetEnumerator();
    }

    #endregion
  }
}
