using System.Collections.Generic;
using System.Globalization;
using System;
using Autodesk.Revit.DB;
using System;
using System.Globalization;
using System.Linq.Expressions;
using System.Reflection;
using System;
using System.Collections;
using System.Collections.Generic;
using System;
using System.Globalization;
using Autodesk.Revit.DB;
using System;
using Autodesk.Revit.DB;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using System.Collections.Generic;
using System;
using System.IO;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB;
using System;
using System.Diagnostics;
using System.Collections.Generic;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;

#pragma warning disable

////////////////////////////////////////////////////////////////////////////////
// File: SdxElement.cs
////////////////////////////////////////////////////////////////////////////////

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
      SdxElement item = new SdxElement(parent, "s_elem");
      return item;
    }

    public void Add(SdxNode node)
    {
      if (null == node || !node.IsValid())
      {
        return;
      }

      if (!Node.ContainsKey(node.IdRevit))
      {
        Node.Add(node.IdRevit, new SortedList<int, SdxNode>());
      }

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

////////////////////////////////////////////////////////////////////////////////
// File: SdxExtreme.cs
////////////////////////////////////////////////////////////////////////////////

namespace ResultsExplorer.Sdx
{
  public class SdxExtreme : SdxItem
  {
    public SdxExtreme() : this(null, string.Empty)
    {
    }

    private SdxExtreme(SdxItem parent, string nodeName) : base(parent, nodeName)
    {
      IdLoadCase = null;
      Max = Double.NegativeInfinity;
      MinValue = Double.PositiveInfinity;
    }

    public ElementId IdLoadCase
    { get; set; }

    public double Max
    { get; set; }

    public double MinValue
    { get; set; }

    public static SdxExtreme Create(SdxItem parent)
    {
      SdxExtreme item = new SdxExtreme(parent, "v");
      return item;
    }

    public override bool IsValid()
    {
      return null != IdLoadCase;
    }
  }
}
////////////////////////////////////////////////////////////////////////////////
// File: SdxItem.cs
////////////////////////////////////////////////////////////////////////////////

namespace ResultsExplorer.Sdx
{
  public abstract class SdxItem
  {
    private string mainNodeName = string.Empty;

    private int version              = -1;
    private string guid              = string.Empty;

    protected internal SdxItem() : this(null, string.Empty)
    {
    }

    protected internal SdxItem(SdxItem parent, string nodeName)
    {
      if (null != parent)
      {
        SetGuid(parent.GetGuid());
      }
      else
      {
        SetGuid(SdxData.GetCurrentGuid());
      }

      mainNodeName = nodeName;
    }

    public void SetMainNodeName(string nodeName)
    {
      mainNodeName = nodeName;
    }

    public string GetMainNodeName()
    {
      return mainNodeName;
    }

    public int GetVersion()
    {
      return version;
    }

    public string GetGuid()
    {
      return guid;
    }

    protected void SetGuid(string guid)
    {
      this.guid = guid;
      version   = SdxData.GetVersion(this.guid);
    }

    protected static MemberInfo GetMemberInfo<T, U>(Expression<Func<T, U>> expression)
    {
      var member = expression.Body as MemberExpression;

      if (null != member)
      {
        return member.Member;
      }
      else
      {
        throw new ArgumentException("Expression is not a member access", "expression");
      }
    }

    protected int GetInteger(string value)
    {
      return int.Parse(value, CultureInfo.InvariantCulture);
    }

    protected double GetDouble(string value)
    {
      return double.Parse(value, CultureInfo.InvariantCulture);
    }

    protected string GetString(double value)
    {
      return value.ToString(CultureInfo.InvariantCulture);
    }

    protected string GetString(int value)
    {
      return value.ToString(CultureInfo.InvariantCulture);
    }

    protected bool IsInfinity(string value)
    {
      return value.Equals("Infinity") || value.Equals("-Infinity");
    }

    #region SdxItem

    public abstract bool IsValid();

    #endregion
  }
}

////////////////////////////////////////////////////////////////////////////////
// File: SdxLcs.cs
////////////////////////////////////////////////////////////////////////////////
namespace ResultsExplorer.Sdx
{
  public class SdxLcs : SdxItem
  {
    public SdxLcs() : this (null, "lcs")
    {
    }

    private SdxLcs(SdxItem parent, string nodeName) : base (parent, nodeName)
    {
      Origin = new SdxXyz(parent, "org");
      BasisX = new SdxXyz(parent, "ax");
      BasisY = new SdxXyz(parent, "ay");
      BasisZ = new SdxXyz(parent, "az");
    }

    public SdxXyz Origin
    { get; set; }

    public SdxXyz BasisX
    { get; set; }

    public SdxXyz BasisY
    { get; set; }

    public SdxXyz BasisZ
    { get; set; }

    public static SdxLcs Global()
    {
      return Global(null);
    }

    public static SdxLcs Global(SdxItem parent)
    {
      const double c_0 = 0d;
      const double c_1 = 1d;

      var item = new SdxLcs(parent, "lcs");
      item.Origin = new SdxXyz(item, "org");
      item.Origin.Set(c_0, c_0, c_0);

      item.BasisX = new SdxXyz(item, "ax");
      item.BasisX.Set(c_1, c_0, c_0);

      item.BasisY = new SdxXyz(item, "ay");
      item.BasisY.Set(c_0, c_1, c_0);

      item.BasisZ = new SdxXyz(item, "az");
      item.BasisZ.Set(c_0, c_0, c_1);

      return item;
    }

    public static SdxLcs Create(SdxItem parent)
    {
      SdxLcs item = new SdxLcs(parent, "lcs");
      return item;
    }

    #region SdxItem

    public override bool IsValid()
    {
      return null != BasisX    &&
             null != BasisY    &&
             null != BasisZ    &&
             null != Origin;
    }

    #endregion
  }
}

////////////////////////////////////////////////////////////////////////////////
// File: SdxList.cs
////////////////////////////////////////////////////////////////////////////////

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

    internal event Action ListChanged;
    public string QuantityAttributeName
    { get; set; }

    public override string ToString()
    {
      string itemName = typeof(TItem).ToString();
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

////////////////////////////////////////////////////////////////////////////////
// File: SdxLoadCase.cs
////////////////////////////////////////////////////////////////////////////////

namespace ResultsExplorer.Sdx
{
  public class SdxLoadCase : SdxItem
  {
    public SdxLoadCase() : this(null, string.Empty)
    {
    }

    internal SdxLoadCase(SdxItem parent, string nodeName) : base(parent, nodeName)
    {
      Id            = null;
      Name          = string.Empty;

      IsEnvelope    = false;
      IsNotEmpty    = true;

      IsCombination = false;
    }

    public ElementId Id
    { get; set; }

    public string Name
    { get; set; }

    public bool IsEnvelope
    { get; set; }

    public bool IsCombination
    { get; set; }

    public bool IsNotEmpty
    { get; set; }

    public static SdxLoadCase Create(SdxItem parent)
    {
      SdxLoadCase item = new SdxLoadCase(parent, "lc");
      return item;
    }

    public override string ToString()
    {
      return string.Format("|{0}{1}| [{2}] {3}",
                            IsEnvelope ? "E" : "e",
                            IsNotEmpty ? "V" : "v",
                            Id,
                            Name);
    }

    #region SdxItem

    public override bool IsValid()
    {
      return null != Id         &&
            !string.IsNullOrEmpty(Name);
    }

    #endregion
  }
}

////////////////////////////////////////////////////////////////////////////////
// File: SdxMeasureUnits.cs
////////////////////////////////////////////////////////////////////////////////

namespace ResultsExplorer.Sdx
{
  public class SdxMeasureUnits : SdxDictionary<string, SdxUnitInfo>
  {
    public SdxMeasureUnits() : this(null, string.Empty)
    {
    }

    private SdxMeasureUnits(SdxItem parent, string nodeName) : base(parent, nodeName, SdxItem.GetMemberInfo<SdxUnitInfo, string>(p => p.Name).Name)
    {
      Measure            = 0;
      MeasureUnitType    = UnitType.UT_Undefined;

      MaxValue           = Double.NegativeInfinity;
      MinValue           = Double.PositiveInfinity;
    }

    public int Measure
    { get; set; }

    public UnitType MeasureUnitType
    { get; set; }

    public DisplayUnitType DisplayUnitType
    { get; set; }

    public double MaxValue
    { get; set; }

    public double MinValue
    { get; set; }

    public static SdxMeasureUnits Create(SdxItem parent)
    {
      SdxMeasureUnits item = new SdxMeasureUnits(parent, "qnt");
      return item;
    }

    #region SdxItem

    public override bool IsValid()
    {
      return 0 != Measure;
    }

    #endregion
  }
}

////////////////////////////////////////////////////////////////////////////////
// File: SdxModelItem.cs
////////////////////////////////////////////////////////////////////////////////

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
      SdxModelItem item = new SdxModelItem(parent, "el");
      return item;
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

////////////////////////////////////////////////////////////////////////////////
// File: SdxMultiFormatItem.cs
////////////////////////////////////////////////////////////////////////////////
namespace ResultsExplorer.Sdx
{
  public abstract class SdxMultiFormatItem : SdxItem
  {
    protected SdxMultiFormatItem(SdxItem parent, string nodeName) : base(parent, nodeName)
    {
    }

    public string Path
    { get; set; }
  }
}

////////////////////////////////////////////////////////////////////////////////
// File: SdxNode.cs
////////////////////////////////////////////////////////////////////////////////
namespace ResultsExplorer.Sdx
{
  public class SdxNode : SdxXyz
  {
    public SdxNode() : this(null, string.Empty)
    {
    }

    private SdxNode(SdxItem parent, string nodeName) : base(parent, nodeName)
    {
      IdRevit       = -1;
      IdRobot       = -1;
      IdCalcElement = -1;
      IdRelative    = -1;

      Id            = -1;
    }

    public int IdRevit
    { get; set; }

    public int IdRobot
    { get; set; }

    public int IdCalcElement
    { get; set; }

    public int IdRelative
    { get; set; }

    public int Id
    { get; set; }

    public static SdxNode Create(SdxItem parent)
    {
      SdxNode item = new SdxNode(parent, "pt");
      return item;
    }

    #region SdxItem

    public override bool IsValid()
    {
      return IdRevit >= 0;
    }

    #endregion
  }
}

////////////////////////////////////////////////////////////////////////////////
// File: SdxPhysical.cs
////////////////////////////////////////////////////////////////////////////////

namespace ResultsExplorer.Sdx
{
  public class SdxPhysical : SdxItem
  {
    private SdxPhysical(SdxItem parent, string nodeName) : base(parent, nodeName)
    {
      Value = new SortedList<int, List<SortedList<int, SdxPhysicalValue>>>();
      Max   = Double.NegativeInfinity;
      Min   = Double.PositiveInfinity;
    }

    public string Path
    { get; set; }

    public ElementId IdLoadCase
    { get; set; }

    public SdxData.EPhysical Id
    { get; set; }

    public double Max
    { get; private set; }

    public double Min
    { get; private set; }

    public SortedList<int, List<SortedList<int, SdxPhysicalValue>>> Value
    { get; set; }

    public static SdxPhysical Create()
    {
      SdxPhysical item = new SdxPhysical(null, "s_res");
      return item;
    }

    public static string GetFileName(string idLoadCase, int idPhysical)
    {
      return SdxData.GetResultFileName(idLoadCase, idPhysical);
    }

    public void Add(SdxPhysicalValue value)
    {
      if (null == value || !value.IsValid())
      {
        return;
      }

      SortedList<int, SdxPhysicalValue> values = null;

      if (!Value.ContainsKey(value.IdRevit))
      {
        Value.Add(value.IdRevit, new List<SortedList<int, SdxPhysicalValue>>());
      }

      int idx = 0;
      if (value.IdNode == 1)
      {
        Value[value.IdRevit].Add(new SortedList<int, SdxPhysicalValue>());
      }

      idx = Value[value.IdRevit].Count - 1;
      values = Value[value.IdRevit][idx];

      values.Add(value.IdNode, value);

      Max = Math.Max(value.Value, Max);
      Min = Math.Min(value.Value, Min);
    }

    #region SdxItem

    public override bool IsValid()
    {
      return true;
    }

    #endregion
  }
}

////////////////////////////////////////////////////////////////////////////////
// File: SdxPhysicalValue.cs
////////////////////////////////////////////////////////////////////////////////

namespace ResultsExplorer.Sdx
{
  public class SdxPhysicalValue : SdxItem
  {
    public SdxPhysicalValue() : this(null, string.Empty)
    {
    }

    private SdxPhysicalValue(SdxItem parent, string nodeName) : base(parent, nodeName)
    {
      Point    = new XYZ();
      ValueXYZ = new XYZ();
    }

    public int IdRevit
    { get; set; }

    public int IdNode
    { get; set; }

    public double Value
    { get; set; }

    public XYZ ValueXYZ
    { get; set; }

    public XYZ Point
    { get; set; }

    public static SdxPhysicalValue Create(SdxItem parent)
    {
      SdxPhysicalValue item = new SdxPhysicalValue(parent, "v");
      return item;
    }

    #region SdxItem

    public override bool IsValid()
    {
      return (IdRevit > -1 && IdNode > 0);
    }

    #endregion
  }
}

////////////////////////////////////////////////////////////////////////////////
// File: SdxResultInfo.cs
////////////////////////////////////////////////////////////////////////////////

namespace ResultsExplorer.Sdx
{
  public class SdxResultInfo : SdxItem
  {
    public SdxResultInfo() : this(null, string.Empty)
    {
    }

    private SdxResultInfo(SdxItem parent, string nodeName) : base(parent, nodeName)
    {
      Physical            = SdxData.EPhysical.I_NULL;
      IdPhysical          = -1;

      HasEnvelope         = false;
      MeasureType         = 0;

      LoadCaseExtremes    = new SdxDictionary<ElementId, SdxExtreme>(parent,
                                                                "ex",
                                             SdxItem.GetMemberInfo<SdxExtreme, ElementId>(p => p.IdLoadCase).Name);
    }

    public SdxData.EPhysical Physical
    { get; set; }

    public string PhysicalName
    { get; set; }

    public int IdPhysical
    { get; set; }

    public bool HasEnvelope
    { get; set; }

    public int MeasureType
    { get; set; }

    public SdxDictionary<ElementId, SdxExtreme> LoadCaseExtremes
    { get; set; }

    public static SdxResultInfo Create(SdxItem parent)
    {
      SdxResultInfo item = new SdxResultInfo(parent, "res");
      return item;
    }

    #region SdxItem

    public override bool IsValid()
    {
      return SdxData.EPhysical.I_NULL != Physical  &&
                                       0 != MeasureType;
    }
    #endregion
  }
}

////////////////////////////////////////////////////////////////////////////////
// File: SdxResultItemInfo.cs
////////////////////////////////////////////////////////////////////////////////
namespace ResultsExplorer.Sdx
{
  public class SdxResultItemInfo : SdxItem
  {
    public SdxResultItemInfo() : this(null, string.Empty)
    {
    }

    private SdxResultItemInfo(SdxItem parent, string nodeName) : base(parent, nodeName)
    {
      Direction = new SdxXyz(parent, "vec");
    }

    public SdxData.EPhysical Physical
    { get; set; }

    public int IdPhysical
    { get; set; }

    public string PhysicalName
    { get; set; }

    public bool IsVector
    { get; set; }

    public bool IsDeformation
    { get; set; }

    public SdxData.EDisplaType DisplayType
    { get; set; }

    public SdxXyz Direction
    { get; set; }

    public static SdxResultItemInfo Create(SdxItem parent)
    {
      SdxResultItemInfo item = new SdxResultItemInfo(parent, "res");
      return item;
    }

    #region SdxItem

    public override bool IsValid()
    {
      return (SdxData.EPhysical.I_NULL != Physical  &&
                                          Direction.IsValid());
    }

    #endregion
  }
}

////////////////////////////////////////////////////////////////////////////////
// File: SdxStructure.cs
////////////////////////////////////////////////////////////////////////////////

namespace ResultsExplorer.Sdx
{
  public class SdxStructure : SdxMultiFormatItem
  {
    private SdxStructure(SdxItem parent, string nodeName) : base(parent, nodeName)
    {
      Element = SdxElement.Create(parent);
    }

    public SdxElement Element
    { get; set; }

    public static SdxStructure Create()
    {
      SdxStructure item = new SdxStructure(null, "s_model");
      return item;
    }

    public static string GetFileName()
    {
      return SdxData.GetResultFileName(string.Empty, "STRUCTURE");
    }

    #region SdxItem

    public override bool IsValid()
    {
      return true;
    }

    #endregion

    public static string MergeFiles(List<string> paths, string outputDirectory)
    {
      if (paths.IsNullOrEmpty())
      {
        return string.Empty;
      }

      SdxStructure model = null;
      foreach (string path in paths)
      {
        SdxStructure pmodel = Create();
      }

      return model.Path;
    }
  }
}

////////////////////////////////////////////////////////////////////////////////
// File: SdxTreeGroup.cs
////////////////////////////////////////////////////////////////////////////////
namespace ResultsExplorer.Sdx
{
  public class SdxTreeGroup : SdxList<SdxTreeMeasure>
  {
    public SdxTreeGroup() : this(null, string.Empty)
    {
    }

    public SdxTreeGroup(SdxItem parent, string nodeName) : base(parent, nodeName)
    {
    }

    public SdxData.EGroup Group
    { get; set; }
  }
}

////////////////////////////////////////////////////////////////////////////////
// File: SdxTreeMeasure.cs
////////////////////////////////////////////////////////////////////////////////
namespace ResultsExplorer.Sdx
{
  public class SdxTreeMeasure : SdxList<SdxTreePhysical>
  {
    public SdxTreeMeasure() : this(null, string.Empty)
    {
    }

    public SdxTreeMeasure(SdxItem parent, string nodeName) : base(parent, nodeName)
    {
    }

    public SdxData.EMeasure Measure
    { get; set; }
  }
}

////////////////////////////////////////////////////////////////////////////////
// File: SdxTreePhysical.cs
////////////////////////////////////////////////////////////////////////////////
namespace ResultsExplorer.Sdx
{
  public class SdxTreePhysical : SdxItem
  {
    public SdxTreePhysical() : this(null, string.Empty)
    {
    }

    public SdxTreePhysical(SdxItem parent, string nodeName) : base(parent, nodeName)
    {
    }

    public SdxData.EPhysical Physical
    { get; set; }

    public string PhysicalName
    { get; set; }

    #region SdxItem

    public override bool IsValid()
    {
      return true;
    }

    #endregion
  }
}

////////////////////////////////////////////////////////////////////////////////
// File: SdxUnitInfo.cs
////////////////////////////////////////////////////////////////////////////////
namespace ResultsExplorer.Sdx
{
  public class SdxUnitInfo : SdxItem
  {
    public SdxUnitInfo() : this(null, string.Empty)
    {
    }

    private SdxUnitInfo(SdxItem parent, string nodeName) : base(parent, nodeName)
    {
      Name       = string.Empty;
      Multiplier = 0d;
    }

    public string Name
    { get; set; }

    public double Multiplier
    { get; set; }

    public static SdxUnitInfo Create(SdxItem parent)
    {
      SdxUnitInfo item = new SdxUnitInfo(parent, "unit");
      return item;
    }

    #region SdxItem

    public override bool IsValid()
    {
      return !string.IsNullOrEmpty(Name);
    }

    #endregion
  }
}

////////////////////////////////////////////////////////////////////////////////
// File: SdxWorker.cs
////////////////////////////////////////////////////////////////////////////////

namespace ResultsExplorer.Sdx
{
  public abstract class SdxWorker
  {
    // Static events ------------------------------------------------------------
    public delegate void MessageSentHandler(string text);
    public static event MessageSentHandler OnMessageSent = null;

    public delegate void StatusChangedHandler(string text, int progress, int progressMax);
    public static event StatusChangedHandler OnStatusChanged = null;

    public delegate void FileCreatedHandler(List<string> path);
    public static event FileCreatedHandler OnFileCreated = null;

    // Static locker objects ----------------------------------------------------
    private static readonly object syncMessageSent = new object();
    private static readonly object syncStatusChanged = new object();
    private static readonly object syncFileCreated = new object();

    // Constants ----------------------------------------------------------------
    private const string FormatMessageClassMethodInfo = "[{0}::{1}] {2}";
    private const string FormatMessageTime = "{0:HH:mm:ss:fff}";
    private const string FormatException = "********** EXCEPTION: {0}\nStack trace: {1}";

    [Flags]
    public enum EMessageFilter : int
    {
      None          = 0x0000,
      GeneralInfo   = 0x0001,
      All           = 0x0002,
      AllNodes      = 0x0004,
      AllResults    = 0x0008,
      SurfaceNodes  = 0x0010,
      BarNodes      = 0x0020,
      SurfaceResults = 0x0040,
      BarResults    = 0x0080,
      LoadCases     = 0x0100,
      Reactions     = 0x0200,
      Robot         = 0x0400,
      ClassMethod   = 0x0800,
      ThreadInfo    = 0x1000
    }

    private nint[] waitHandles;
    private ManualResetEvent waitHandlesEvent;

    public static EMessageFilter MessageFilter { set; get; }

    internal static void MessageInvoke(EMessageFilter messageType, string message)
    {
      if (!MessageCanSend(messageType))
      {
        return;
      }

      if (null != OnMessageSent)
      {
        lock (syncMessageSent)
        {
          OnMessageSent(message + Environment.NewLine);
        }
      }
    }

    internal static bool MessageCanSend(EMessageFilter messageType)
    {
      if ((MessageFilter & messageType) == messageType)
      {
        return true;
      }
      else
      {
        if ((MessageFilter & EMessageFilter.All) == EMessageFilter.All)
        {
          return true;
        }
        else
        {
          if (MessageFilter == EMessageFilter.None)
          {
            return false;
          }
          else
          {
            if (messageType == EMessageFilter.BarNodes ||
                messageType == EMessageFilter.SurfaceNodes)
            {
              return (MessageCanSend(EMessageFilter.AllNodes));
            }

            if (messageType == EMessageFilter.BarResults           ||
                messageType == EMessageFilter.SurfaceResults       ||
                messageType == EMessageFilter.Reactions)
            {
              return (MessageCanSend(EMessageFilter.AllResults));
            }

            return false;
          }
        }
      }
    }

    internal static bool MessageCanSendMethodInfo()
    {
      bool res = ((MessageFilter & EMessageFilter.ClassMethod) == EMessageFilter.ClassMethod);

      return res;
    }

    protected bool SendMessage_CanAddClassMethodInfo()
    {
      return (MessageCanSendMethodInfo());
    }

    protected bool SendMessage_CanSend(EMessageFilter messageType)
    {
      return (MessageCanSend(messageType));
    }

    protected void SendMessage(EMessageFilter messageType, string message, MethodBase method)
    {
      SendMessage(messageType, message, FormatMessageClassMethodInfo, method);
    }

    protected void SendMessage(EMessageFilter messageType, string message, string format, MethodBase method)
    {
      try
      {
        if (SendMessage_CanAddClassMethodInfo())
        {
          SendMessage(messageType, string.Format(format, method.ReflectedType.ToString(),
                                                         method.Name,
                                                         message));
          return;
        }
      }
      catch
      { }

      SendMessage(messageType, message);
    }

    protected void SendMessage(EMessageFilter messageType, string message)
    {
      MessageInvoke(messageType, message);
    }

    [DllImport("ole32.dll")]
    protected static extern int CoWaitForMultipleHandles(uint flags,
                                                       uint timeout,
                                                       uint handles,
                                        [In] nint[] pointerHandles,
                                            out uint index);

    protected void DangerousEventsHandlesSet()
    {
      waitHandlesEvent = new ManualResetEvent(false);
      waitHandles      = new nint[] { waitHandlesEvent.SafeWaitHandle.DangerousGetHandle() };
    }

    protected void DangerousEventsHandlesWait()
    {
      uint index; 

      CoWaitForMultipleHandles(0, 0, Convert.ToUInt32(waitHandles.Length), waitHandles, out index);
    }

    protected void SendStatusInfo(string info, int progress, int progressMax)
    {
      if (null != OnStatusChanged)
      {
        lock (syncStatusChanged)
        {
          OnStatusChanged(info, progress, progressMax);
        }
      }
    }

    protected internal static void FileCreatedInvoke(string path)
    {
      List<string> paths = new List<string>();
      paths.Add(path);

      FileCreatedInvoke(paths);
    }

    protected internal static void FileCreatedInvoke(List<string> paths)
    {
      if (null != OnFileCreated)
      {
        lock (syncFileCreated)
        {
          OnFileCreated(paths);
        }
      }
    }

    protected void SendFileCreated(List<string> paths)
    {
      FileCreatedInvoke(paths);
    }

    protected void SendFileCreated(string path)
    {
      FileCreatedInvoke(path);
    }

    protected string GetFormattedTime(DateTime time)
    {
      try
      {
        return string.Format(FormatMessageTime, time);
      }
      catch
      {
        return time.ToShortTimeString();
      }
    }

    protected string GetFormattedTime(TimeSpan time)
    {
      return GetFormattedTime(new DateTime(time.Ticks));
    }

    protected string GetFormattedException(Exception ex)
    {
      if (null == ex)
      {
        return string.Empty;
      }

      return string.Format(FormatException, ex.Message, ex.StackTrace);
    }
  }
}
