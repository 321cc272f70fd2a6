/*
 * List of Sdx items that raises the internal ListChanged event after each change made through the
 * indexer setter, Insert, RemoveAt, Add, Clear or Remove. Sort does not raise it, and Remove
 * raises it only when an item was actually removed. Queries pass straight through to the wrapped
 * List.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace ResultsExplorer.Sdx
{
  public class SdxList<TItem> : SdxItem, IList<TItem> where TItem : SdxItem, new()
  {
    public SdxList() : this(null, string.Empty)
    {
    }

    public SdxList(SdxItem parent, string nodeName) : this(parent, nodeName, 0)
    {
    }

    private           List<TItem> items            = null;

    public SdxList(SdxItem parent, string nodeName, int capacity) : base(parent, nodeName)
    {
      // A zero or negative capacity falls back to the default constructor, because List throws on
      // a negative capacity.
      if (capacity > 0)
      {
        items = new List<TItem>(capacity);
      }
      else
      {
        items = new List<TItem>();
      }

      QuantityAttributeName = "qnt";
    }

    public void Sort(IComparer<TItem> comparer)
    {
      items.Sort(comparer);
    }

    /// <summary>
    /// Carries no arguments, so subscribers must re-read the list to see what changed.
    /// </summary>
    internal event Action ListChanged;
    public string QuantityAttributeName
    { get; set; }

    public override string ToString()
    {
      string itemName = typeof(TItem).ToString();
      // Keeps the type name after the last dot, so an SdxTreeMeasure holding three leaves prints
      // "Count = 3 [SdxTreePhysical]".
      itemName = itemName.Substring(itemName.LastIndexOf('.') + 1);

      return string.Format("Count = {0} [{1}]", items.Count, itemName);
    }

    #region SdxItem

    public override bool IsValid()
    {
      return true;
    }

    #endregion

    private void RaiseListChanged()
    {
      if (null != ListChanged)
      {
        ListChanged();
      }
    }

    #region IList

    public int Count
    {
      get
      {
        return items.Count;
      }
    }

    public bool IsReadOnly
    {
      get
      {
        return false;
      }
    }

    public TItem this[int index]
    {
      get
      {
        return items[index];
      }

      // Raises ListChanged even when the same item is written back.
      set
      {
        items[index] = value;
        RaiseListChanged();
      }
    }

    public int IndexOf(TItem item)
    {
      return items.IndexOf(item);
    }

    public void Insert(int index, TItem item)
    {
      items.Insert(index, item);
      RaiseListChanged();
    }

    public void RemoveAt(int index)
    {
      items.RemoveAt(index);
      RaiseListChanged();
    }

    public void Add(TItem item)
    {
      items.Add(item);
      RaiseListChanged();
    }

    public void Clear()
    {
      items.Clear();
      RaiseListChanged();
    }

    public bool Contains(TItem item)
    {
      return items.Contains(item);
    }

    public void CopyTo(TItem[] array, int arrayIndex)
    {
      items.CopyTo(array, arrayIndex);
    }

    /// <summary>
    /// Only the first equal item is removed; when none is found, false is returned and no event
    /// fires.
    /// </summary>
    public bool Remove(TItem item)
    {
      bool hasDeleted = items.Remove(item);

      if (hasDeleted)
      {
        RaiseListChanged();
      }

      return hasDeleted;
    }

    public IEnumerator<TItem> GetEnumerator()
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
