/*
 * Base for every Sdx data item: each instance takes its guid from its parent, or from SdxData's
 * current guid when it has none, and looks up the version for that guid at once. It also supplies
 * invariant-culture parse and format helpers, plus a lambda-to-member helper that subclasses use
 * to name dictionary key properties.
 */
using System;
using System.Globalization;
using System.Linq.Expressions;
using System.Reflection;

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
      // The version is re-read on each guid change, so it stays in step with the stored guid.
      version   = SdxData.GetVersion(this.guid);
    }

    protected static MemberInfo GetMemberInfo<T, U>(Expression<Func<T, U>> expression)
    {
      // Only a direct member access works: p => p.Name gives the Name property, while a lambda
      // whose body wraps the member in a conversion throws.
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
      // Exact, case-sensitive match with the invariant-culture text that GetString gives for
      // infinite doubles.
      return value.Equals("Infinity") || value.Equals("-Infinity");
    }

    #region SdxItem

    public abstract bool IsValid();

    #endregion
  }
}
