/*
 * One model element: its Revit ids, its local coordinate system, and its result descriptions keyed
 * by IdPhysical.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;

namespace ResultsExplorer.Sdx
{
  public class SdxModelItem : SdxItem
  {
    public SdxModelItem() : this(null, string.Empty)
    {
    }

    private SdxModelItem(SdxItem parent, string nodeName) : base(parent, nodeName)
    {
      IdRevit   = -1;
      IdRevitMy = null;
      // Both children are parented to the given parent rather than to this item, so they take
      // their guid from it; IsValid checks only that both exist.
      Lcs       = SdxLcs.Create(parent);

      Result    = new SdxDictionary<int, SdxResultItemInfo>(parent,
                                                       "resinf",
                                         SdxItem.GetMemberInfo<SdxResultItemInfo, int>(p => p.IdPhysical).Name);
    }

    public int IdRevit
    { get; set; }

    public ElementId IdRevitMy
    { get; set; }

    public SdxLcs Lcs
    { get; set; }

    public SdxDictionary<int, SdxResultItemInfo> Result
    { get; set; }

    public static SdxModelItem Create(SdxItem parent)
    {
      return new SdxModelItem(parent, "el");
    }

    #region SdxItem

    public override bool IsValid()
    {
      return null != Lcs    &&
             null != Result;
    }

    #endregion
  }
}
