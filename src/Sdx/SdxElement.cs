/*
 * Groups nodes by their IdRevit, each group a SortedList ordered by node Id, so a later node with
 * the same IdRevit and Id replaces the earlier one.
 */
using System.Collections.Generic;
using System.Globalization;

namespace ResultsExplorer.Sdx
{
  public class SdxElement : SdxItem
  {
    public SdxElement() : this (null, string.Empty)
    {
    }

    private SdxElement(SdxItem parent, string nodeName) : base(parent, nodeName)
    {
      Node = new Dictionary<int, SortedList<int, SdxNode>>();
    }

    public Dictionary<int, SortedList<int, SdxNode>> Node
    { get; set; }

    public static SdxElement Create(SdxItem parent)
    {
      return new SdxElement(parent, "s_elem");
    }

    public void Add(SdxNode node)
    {
      // Null nodes and nodes with a negative IdRevit are dropped without notice.
      if (null == node || !node.IsValid())
      {
        return;
      }

      if (!Node.ContainsKey(node.IdRevit))
      {
        Node.Add(node.IdRevit, new SortedList<int, SdxNode>());
      }

      // SortedList.Add throws on an existing key, so the old entry is removed first.
      if (Node[node.IdRevit].ContainsKey(node.Id))
      {
        Node[node.IdRevit].Remove(node.Id);
      }

      Node[node.IdRevit].Add(node.Id, node);
    }

    #region SdxItem

    public override bool IsValid()
    {
      return true;
    }

    #endregion
  }
}
