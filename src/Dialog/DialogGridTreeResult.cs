/*
 * One row of the results tree together with its subtree of child rows, carrying flags, ids,
 * display unit, style, scale and value range. The text constructor starts a row expanded and
 * available, with multiplier 1 and an inverted range; the copy constructor duplicates the whole
 * subtree, so changing a copy leaves the source row and its children untouched.
 */
using System.Collections.Generic;

using ResultsExplorer.Sdx;

namespace ResultsExplorer.Dialog
{
  /// <summary>
  /// One row of the results tree: a group, a measure or a result (physical).
  /// Instances are used as dictionary keys, so equality stays by reference.
  /// </summary>
  public class DialogGridTreeResult : DialogGridTreeFile, GridTree.IGridTreeNodeObject
  {
    #region Construction

    /// <summary>
    /// A null children array gives an empty list, so a row made here always has a Children list.
    /// </summary>
    public DialogGridTreeResult(string text, DialogGridTreeResult[] children)
      : base()
    {
      Text = text;
      Children = children != null
        ? new List<DialogGridTreeResult>(children)
        : new List<DialogGridTreeResult>();

      IsExpanded = true;
      IsAvailable = true;
      UnitMultiplier = 1;
      // The range starts inverted (max −∞, min +∞), so any real value is at least MaxValue and at
      // most MinValue.
      MaxValue = double.NegativeInfinity;
      MinValue = double.PositiveInfinity;
    }

    /// <summary>
    /// Deep copy: each child is copied recursively and a null child stays null; unlike the text
    /// constructor, a source with a null Children list gives a copy with null Children.
    /// </summary>
    public DialogGridTreeResult(DialogGridTreeResult result)
      : base(result)
    {
      Text = result.Text;

      if(result.Children != null)
      {
        Children = new List<DialogGridTreeResult>(result.Children.Count);

        foreach(var child in result.Children)
        {
          Children.Add(child != null ? new DialogGridTreeResult(child) : null);
        }
      }

      IsPhysical = result.IsPhysical;
      IsChecked = result.IsChecked;
      IsExpanded = result.IsExpanded;
      IsExcludingParent = result.IsExcludingParent;
      IsEnvelope = result.IsEnvelope;
      IsSetMinAndMaxValue = result.IsSetMinAndMaxValue;
      IsAvailable = result.IsAvailable;
      IsIgnoringExcludingRules = result.IsIgnoringExcludingRules;

      IdPhysical = result.IdPhysical;
      IdMeasure = result.IdMeasure;
      IdVisualization = result.IdVisualization;
      IdGroup = result.IdGroup;

      PhysicalName = result.PhysicalName;
      Unit = result.Unit;
      Style = result.Style;

      UnitMultiplier = result.UnitMultiplier;
      ScaleFactor = result.ScaleFactor;
      MaxValue = result.MaxValue;
      MinValue = result.MinValue;
    }

    #endregion

    #region Static

    /// <summary>
    /// A check box result that is drawn without data: span direction, global or local system.
    /// </summary>
    public static DialogGridTreeResult FalseResult(SdxData.EFalsePhysical physical)
    {
      // Text is the enumeration member's name and IdPhysical its numeric value.
      var result = new DialogGridTreeResult(physical.ToString(), null);
      result.IsPhysical = true;
      result.IdPhysical = (int)physical;
      return result;
    }

    #endregion

    #region Properties

    public string Text { get; set; }
    public List<DialogGridTreeResult> Children { get; set; }
    /// <summary>
    /// An empty Children list counts as a leaf, the same as a null one.
    /// </summary>
    public bool IsParent { get { return Children != null && Children.Count > 0; } }

    public bool IsPhysical { get; set; }
    public bool IsChecked { get; set; }
    public bool IsExpanded { get; set; }
    public bool IsExcludingParent { get; set; }
    public bool IsEnvelope { get; set; }
    public bool IsSetMinAndMaxValue { get; set; }
    public bool IsAvailable { get; set; }
    public bool IsIgnoringExcludingRules { get; set; }

    public int IdPhysical { get; set; }
    public int IdMeasure { get; set; }
    public int IdVisualization { get; set; }
    public int IdGroup { get; set; }

    public string PhysicalName { get; set; }
    public string Unit { get; set; }
    public string Style { get; set; }

    public double UnitMultiplier { get; set; }

    /// <summary>
    /// Scale of the diagram; zero or less: not applicable.
    /// </summary>
    public double ScaleFactor { get; set; }
    public double MaxValue { get; set; }
    public double MinValue { get; set; }

    #endregion
  }
}
