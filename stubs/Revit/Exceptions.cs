// Stand-in for part of the Revit API (Autodesk.Revit.Exceptions): the exception thrown when a closed document is used.
namespace Autodesk.Revit.Exceptions
{
  public class InvalidObjectException : System.InvalidOperationException
  {
    public InvalidObjectException(string message) : base(message) { }
  }
}
