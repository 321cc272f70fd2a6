// Stand-in for Autodesk.Revit.DB.ElementId (Revit API): an element's id with value equality.
namespace Autodesk.Revit.DB
{
  /// <summary>
  /// Holds an element's integer id, compared by value; -1 marks the invalid id.
  /// </summary>
  public class ElementId
  {
    public ElementId(int id) { IntegerValue = id; }

    public int IntegerValue { get; }

    public static ElementId InvalidElementId => new ElementId(-1);

    public override bool Equals(object obj) => obj is ElementId other && other.IntegerValue == IntegerValue;
    public override int GetHashCode() => IntegerValue;
    public override string ToString() => IntegerValue.ToString();

    public static bool operator ==(ElementId a, ElementId b) => ReferenceEquals(a, null) ? ReferenceEquals(b, null) : a.Equals(b);
    public static bool operator !=(ElementId a, ElementId b) => !(a == b);
  }
}
