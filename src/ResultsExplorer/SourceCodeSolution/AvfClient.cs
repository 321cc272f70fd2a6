using System.Collections.Generic;
using Autodesk.Revit.DB;
using ResultsExplorer.Sdx;

namespace ResultsExplorer.Avf
{
  public interface IAvfClientData
  {
    Reference ElementReference();
    Reference ElementReference(int idRevit);
    GeometryObject ElementGeometry();
    GeometryObject ElementGeometry(int idRevit);
    bool IsMultipleElementMode();
    int[] MultipleElementIds();
    int[] MultipleElementPointIndices(int idRevit);
    int PhysicalMeasureCount();
    string PhysicalMeasureId(int index);
    string PhysicalMeasureName(int index);
    string PhysicalMeasureStyleName(int index);
    string PhysicalMeasureUnitName(int index);
    double PhysicalMeasureScaleFactor(int index);
    bool IsPhysicalMeasureVector(int index);
    XYZ PhysicalMeasureVector(int index);
    SdxData.EDisplaType PhysicalMeasureDisplay(int index);
    double PhysicalMeasureAbsoluteMaximum(int index);
    List<KeyValuePair<string, double>> PhysicalMeasureUnits(int index);
    XYZ[] Points(int id);
    XYZ[] MojeNowePunkty(int index, int id);
    double[][] PhysicalMeasureValues(int index, int id);
    int NumIndenticalElems(int index);
    XYZ[] MojaDeformacja(int index, int id);
    XYZ[] ValueDeformation();
    ElementId ElementId();
  }
}
