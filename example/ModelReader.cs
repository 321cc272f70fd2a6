// Reads the example's input file (format in README.md) and builds the document it describes in the Revit stand-in:
// analytical bars and surfaces, supports, load cases and combinations, and results packages (local, or remote
// descriptors) with their measurements and values.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ResultsBuilder;
using Autodesk.Revit.DB.ResultsBuilder.RemoteResults;
using Autodesk.Revit.DB.Structure;

namespace Example
{
  /// <summary>
  /// Keeps no state between calls: each Read holds its name tables, packages and current package in
  /// locals, so separate files never share definitions.
  /// </summary>
  internal static class ModelReader
  {
    /// <summary>
    /// Input coordinates are metres and Point divides by this to get feet, e.g. 3.048 m becomes 10
    /// ft.
    /// </summary>
    private const double MetresPerFoot = 0.3048;

    /// <summary>
    /// Support result names that have a NodeResultType; any other name is stored as a named
    /// NodeResult, and an envelope under another name is rejected in Result.
    /// </summary>
    private static readonly Dictionary<string, NodeResultType> nodeTypes = new Dictionary<string, NodeResultType>
    {
      { "Force", NodeResultType.ReactionForce }, { "Moment", NodeResultType.ReactionMoment },
      { "Displacement", NodeResultType.Displacement }, { "Rotation", NodeResultType.Rotation }
    };

    /// <summary>The document described by the file; a wrong line throws a FormatException naming file and line.</summary>
    public static Document Read(string path)
    {
      // All lines are read up front so that the index i also gives the line number for error
      // messages.
      string[] lines = File.ReadAllLines(path);
      // The document takes the input's full path with the extension changed, e.g. model.txt
      // becomes model.rvt in the same folder.
      var doc = new Document(Path.ChangeExtension(Path.GetFullPath(path), ".rvt"));
      // Bars, surfaces and supports share one name table, so each name is defined once among them;
      // Dictionary.Add throws ArgumentException on a duplicate, which the catch below reports with
      // the line.
      var elements = new Dictionary<string, Element>();
      // Load cases and combinations have their own table, so a load may carry the same name as an
      // element.
      var loads = new Dictionary<string, Element>();
      // Packages in file order, each paired with true when remote; they are registered with the
      // document only after every line has parsed, once they hold their measurements and results.
      var packages = new List<KeyValuePair<ResultsPackage, bool>>();
      // The current package: measure and result lines always apply to the latest package line
      // above them.
      ResultsPackage package = null;
      for (int i = 0; i < lines.Length; i++)
      {
        // Text from '#' on is dropped; the rest splits on any white space with empty tokens
        // removed, so a blank or comment-only line gives no tokens, and "bar B1 Beam 0 0 0 5 0 0 #
        // x" gives nine.
        string[] t = lines[i].Split('#')[0].Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
        if (t.Length == 0)
          continue;
        try
        {
          // Keywords match exactly and case-sensitively.
          switch (t[0])
          {
            case "bar":
              // bar NAME TYPE then two end points in metres: nine tokens, TYPE being a
              // StructuralType name.
              Count(t, 9);
              elements.Add(t[1], doc.AddBar(Parse<StructuralType>(t[2]), t[1], Point(t, 3), Point(t, 6)));
              break;
            case "surface":
              // After keyword, name and kind the tokens must be whole x y z triples, three at
              // least: 3 + 3 × 3 = 12 tokens minimum, and 13 fails the modulo test.
              if (t.Length < 12 || (t.Length - 3) % 3 != 0)
                throw new FormatException("a surface needs three points or more (x y z each)");
              // Triple k starts at token 3 + 3k, so 15 tokens give four points starting at tokens
              // 3, 6, 9 and 12.
              var outline = Enumerable.Range(0, (t.Length - 3) / 3).Select(k => Point(t, 3 + 3 * k)).ToList();
              elements.Add(t[1], doc.AddSurface(SurfaceCategory(t[2]), t[1], outline));
              break;
            case "support":
              // Six tokens place a support at one point; nine add a second point, and the support
              // also gets a line from the first to the second.
              if (t.Length != 6 && t.Length != 9)
                throw new FormatException("expected: support NAME ELEMENT x y z [x2 y2 z2]");
              // The host must be defined on an earlier line and be an AnalyticalModel; any other
              // element is refused.
              var host = Find(elements, t[2]) as AnalyticalModel ?? throw new FormatException(t[2] + " is not a bar or a surface");
              // Supports go into the element table, so result lines can name them as well as bars
              // and surfaces.
              elements.Add(t[1], doc.AddSupport(host, Point(t, 3), t.Length == 9 ? Line.CreateBound(Point(t, 3), Point(t, 6)) : null));
              break;
            case "loadcase":
              Count(t, 2);
              loads.Add(t[1], doc.AddLoadCase(t[1]));
              break;
            case "combination":
              Count(t, 3);
              // A combination of type Envelope makes every result given for it an envelope (see
              // the result case).
              loads.Add(t[1], doc.AddLoadCombination(t[1], Parse<LoadCombinationType>(t[2])));
              break;
            case "package":
              // The mode token must be exactly local or remote; tokens after the date are joined
              // with spaces into the analysis info.
              if (t.Length < 5 || (t[2] != "local" && t[2] != "remote"))
                throw new FormatException("expected: package NAME local|remote TYPE DATE [INFO...]");
              package = new ResultsPackage(Guid.NewGuid(), Path.GetFileNameWithoutExtension(path), t[1], Parse<ResultsPackageTypes>(t[3]),
                DateTime.Parse(t[4], CultureInfo.InvariantCulture)) { AnalysisInfo = string.Join(" ", t.Skip(5)) };
              // The new package becomes current for the measure and result lines that follow it.
              packages.Add(new KeyValuePair<ResultsPackage, bool>(package, t[2] == "remote"));
              break;
            case "measure":
              Count(t, 5);
              // measure NAME KIND UNIT DISPLAYUNIT: the name is stored through ResultName so a
              // result line finds it whichever accepted spelling either line uses.
              var kind = Parse<MeasurementResultType>(t[2]);
              (package ?? throw new FormatException("measure before any package")).AddMeasurement(new MeasurementDescription(ResultName(t[1], kind),
                kind, Parse<UnitType>(t[3]), Parse<DisplayUnitType>(t[4])));
              break;
            case "result":
              if (package == null)
                throw new FormatException("result before any package");
              // A measure matches when its stored name equals the result's NAME normalized for
              // that measure's own kind; only the current package is searched, and a line of under
              // five tokens fails here too.
              MeasurementDescription measure = (t.Length < 5 ? null : package.Measurements.FirstOrDefault(m => m.Name == ResultName(t[3], m.ResultType)))
                ?? throw new FormatException("expected: result ELEMENT LOAD NAME values..., NAME declared by a measure line of the package");
              // The load must be defined above; its id is stored with the result.
              Element load = Find(loads, t[2]);
              // Only a LoadCombination of type Envelope gives envelope values; a load case or any
              // other combination type gives plain values.
              bool envelope = (load as LoadCombination)?.Type == LoadCombinationType.Envelope;
              package.AddResults(Result(Find(elements, t[1]), load.Id, measure, t.Skip(4).Select(Number).ToArray(), envelope));
              break;
            default:
              throw new FormatException("unknown keyword " + t[0]);
          }
        }
        catch (Exception e) when (e is FormatException || e is ArgumentException || e is OverflowException)
        {
          // Reported as path:line: message with lines counted from one, e.g. "model.txt:7: no B2
          // defined above"; exceptions of other types pass through unchanged.
          throw new FormatException(path + ":" + (i + 1) + ": " + e.Message);
        }
      }
      // Remote packages are added as descriptors and local ones with their data.
      RemoteResultsAccess access = RemoteResultsAccess.CreateRemoteResultsAccess(doc);
      foreach (var p in packages)
      {
        if (p.Value)
          access.AddDescriptor(new ResultsPackageDescriptor(p.Key));
        else
          access.AddPackage(p.Key);
      }
      return doc;
    }

    /// <summary>
    /// One stored result: a diagram along a bar, a map over a surface or a vector at a support; an envelope gives max then min.
    /// The displacements a deformation is drawn from (MeasurementResultTypeBar / Surf) are kept for the physical element, as Revit does.
    /// </summary>
    private static PackageResult Result(Element e, ElementId load, MeasurementDescription measure, double[] v, bool envelope)
    {
      string name = measure.Name;
      // These two kinds are the displacements behind a drawn deformation: for them an analytical
      // model's result goes under the id from GetElementId, every other result under e's own id.
      bool displacement = measure.ResultType == MeasurementResultType.MeasurementResultTypeBar || measure.ResultType == MeasurementResultType.MeasurementResultTypeSurf;
      ElementId id = displacement && e is AnalyticalModel model ? model.GetElementId() : e.Id;
      if (e is BoundaryConditions)
      {
        // A support takes one vector, or for an envelope the max vector then the min vector: 3 or
        // 6 numbers.
        if (v.Length != (envelope ? 6 : 3))
          throw new FormatException("a support result is x y z" + (envelope ? " (max) then x y z (min)" : ""));
        var vector = new XYZ(v[0], v[1], v[2]);
        // A name outside nodeTypes is kept as a named NodeResult, but an envelope needs a
        // NodeResultType.
        if (!nodeTypes.TryGetValue(name, out NodeResultType nodeType))
          return envelope ? throw new FormatException("an envelope needs a known result type") : new NodeResult(id, load, name, vector);
        // the explorer shows a node envelope's BottomValue as its Max: the max is kept there, the min as TopValue
        return envelope ? new NodeResultEnvelope(id, load, nodeType, new XYZ(v[3], v[4], v[5]), vector) : (PackageResult)new NodeResult(id, load, nodeType, vector);
      }
      // Any other element is taken as an analytical model: a single curve is a bar, anything else
      // a surface.
      bool bar = ((AnalyticalModel)e).IsSingleCurve();
      // Numbers per point: a bar point is x and value (2), a surface point x y z and value (4),
      // and an envelope adds the min; e.g. a bar envelope takes 3, so 9 numbers make three points.
      int step = (bar ? 2 : 4) + (envelope ? 1 : 0);
      // An empty value list passes this check and gives a diagram with no points.
      if (v.Length % step != 0)
        throw new FormatException("give " + step + " numbers per point: " + (bar ? "x" : "x y z") + (envelope ? " max min" : " value"));
      // Cuts v into rows of step numbers: with step 2, "1 5 2 7" gives (1, 5) and (2, 7).
      var p = Enumerable.Range(0, v.Length / step).Select(k => v.Skip(k * step).Take(step).ToArray()).ToList();
      if (bar)
      {
        // A name that parses as a LinearResultType is stored by type, any other by name.
        bool known = Enum.TryParse(name, out LinearResultType type);
        // U is the point's x and V its value, the max for an envelope; the second envelope list
        // pairs the same x with the min.
        var points = p.Select(x => new UV(x[0], x[1])).ToList();
        if (envelope)
          return known ? new LineGraphEnvelope(id, load, type, points, p.Select(x => new UV(x[0], x[2])).ToList()) : throw new FormatException("an envelope needs a known result type");
        return known ? new LineGraph(id, load, type, points) : new LineGraph(id, load, name, points);
      }
      // Surfaces follow the bar's rule, with SurfaceResultType deciding between stored by type and
      // by name.
      bool knownSurface = Enum.TryParse(name, out SurfaceResultType surfaceType);
      var xyz = p.Select(x => new XYZ(x[0], x[1], x[2])).ToList();
      // The fourth number of each row is the value, the max for an envelope, and the fifth the
      // min.
      var values = p.Select(x => x[3]).ToList();
      if (envelope)
        return knownSurface ? new SurfaceGraphEnvelope(id, load, surfaceType, xyz, values, p.Select(x => x[4]).ToList()) : throw new FormatException("an envelope needs a known result type");
      return knownSurface ? new SurfaceGraph(id, load, surfaceType, xyz, values) : new SurfaceGraph(id, load, name, xyz, values);
    }

    /// <summary>The name a package gives a known bar or surface result (the enumeration's own, whichever of its names the file uses).</summary>
    private static string ResultName(string name, MeasurementResultType kind)
    {
      // Enum.TryParse here is case-sensitive and also accepts a member's number, which comes back
      // as the member's name.
      if (kind == MeasurementResultType.LinearDisplacement || kind == MeasurementResultType.MeasurementResultTypeBar)
        return Enum.TryParse(name, out LinearResultType bar) ? bar.ToString() : name;
      if (kind == MeasurementResultType.SurfaceDisplacement || kind == MeasurementResultType.MeasurementResultTypeSurf)
        return Enum.TryParse(name, out SurfaceResultType surface) ? surface.ToString() : name;
      // Other kinds keep the name as written.
      return name;
    }

    /// <summary>
    /// Only the exact lowercase words floor, wall and slab are accepted; slab maps to the
    /// structural foundation category.
    /// </summary>
    private static BuiltInCategory SurfaceCategory(string kind)
    {
      switch (kind)
      {
        case "floor": return BuiltInCategory.OST_Floors;
        case "wall": return BuiltInCategory.OST_Walls;
        case "slab": return BuiltInCategory.OST_StructuralFoundation;
        default: throw new FormatException("a surface is a floor, wall or slab");
      }
    }

    /// <summary>
    /// The count includes the keyword, so the message reports one less, e.g. Count(t, 9) says 8
    /// values.
    /// </summary>
    private static void Count(string[] t, int count)
    {
      if (t.Length != count)
        throw new FormatException(t[0] + " takes " + (count - 1) + " values (README.md)");
    }

    /// <summary>
    /// The string tables compare names case-sensitively, and only names from earlier lines exist
    /// when a line is read.
    /// </summary>
    private static T Find<T>(Dictionary<string, T> names, string name)
      => names.TryGetValue(name, out T found) ? found : throw new FormatException("no " + name + " defined above");

    /// <summary>
    /// Names match without regard to case; a token starting with a digit is refused because
    /// Enum.TryParse would accept any number, and tokens are never empty, so name[0] exists.
    /// </summary>
    private static T Parse<T>(string name) where T : struct
      => Enum.TryParse(name, true, out T value) && !char.IsDigit(name[0]) ? value : throw new FormatException("unknown " + typeof(T).Name + " " + name);

    /// <summary>
    /// Invariant culture makes a dot the decimal mark whatever the machine's locale; a sign and an
    /// exponent such as 1e3 are allowed, thousands separators are not.
    /// </summary>
    private static double Number(string s) => double.Parse(s, NumberStyles.Float, CultureInfo.InvariantCulture);

    /// <summary>A point given by three numbers in metres, in feet (the document's unit).</summary>
    private static XYZ Point(string[] t, int k) => new XYZ(Number(t[k]), Number(t[k + 1]), Number(t[k + 2])) / MetresPerFoot;
  }
}
