/*
 * Wraps Revit API calls used around structural analytical models: collecting elements of chosen
 * classes from a document or a view, translating between physical elements, their analytical
 * models and boundary conditions by element id, and picking a face or curve with a reference from
 * an analytical model. GetSpanDirection samples a face's outline to find a point and a length from
 * its longest chords along a given direction. The nested Units class turns the document's
 * display-unit settings into short symbol text and accuracy, maps external unit-type names to
 * UnitType and lists candidate display units. It also builds per-document conversion tables and
 * keeps them in a static cache under a lock.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;
using Autodesk.Revit.DB.Structure;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;

[assembly: AssemblyVersion("2020.0.0.0")]

/// <summary>
/// Holds only static helpers; apart from the cache inside Units, every method works on the
/// Document, View or Element passed to it, so the caller decides which document is queried.
/// </summary>
internal static class RevitHelpers
{
    #region revit elements
    /// <summary>
    /// Returns a new list, so callers may change it without touching the collector. With a view,
    /// the collector is built from the view id and yields only elements visible in that view; with
    /// a null view it scans the whole document.
    /// </summary>
    internal static List<Element> GetElements(Document doc, View view, params Type[] types)
    {
        var collector = view == null ? new FilteredElementCollector(doc) : new FilteredElementCollector(doc, view.Id);

        // When no types are given, no class filter is applied and every element the collector
        // yields is returned, which on a whole document can be a very large list.
        if (types.IsNullOrEmpty())
            return collector.ToElements().ToList();

        // Each type becomes one ElementClassFilter, and the OR filter built from them lets an
        // element pass if it matches any of them; for example, types {Wall, Floor} returns walls
        // and floors together in collector order, each element once.
        IList<ElementFilter> elFilter = new List<ElementFilter>();
        foreach (var type in types)
        {
            elFilter.Add(new ElementClassFilter(type));
        }
        LogicalOrFilter filter = new LogicalOrFilter(elFilter);

        // WherePasses applies the OR filter to the collector, and ToElements turns the matching
        // ids into elements before they are copied into the list.
        return collector.WherePasses(filter).ToElements().ToList();
    }

    /// <summary>
    /// Resolves the element to its analytical model and asks GetGeometryObject below for the first
    /// face of a solid or for a curve, built with references turned on, then finds a Reference for
    /// that object. It returns true only when both outputs are set. A null element, an element
    /// without an analytical model, or geometry that yields no reference gives false. Both outputs
    /// are reset to null first, so a failed call never leaves earlier values in them.
    /// </summary>
    internal static bool GetGeometryObject(Element element, out GeometryObject geomObject,
      out Reference geomObjectReference)
    {
        geomObject = null;
        geomObjectReference = null;

        if (element != null)
        {
            var amodel = GetAnalyticalModel(element);

            // Passing true sets ComputeReferences, without which the face and curve references
            // read below are not filled in.
            geomObject = GetGeometryObject(amodel, true);

            if (geomObject is Face)
            {
                // A face carries its own reference once references are computed, so it is used
                // directly; if that reference is still null the method returns false.
                geomObjectReference = (geomObject as Face).Reference;
            }

            if (geomObject is Curve)
            {
                var curve = geomObject as Curve;
                // A curve taken from GetCurve or GetCurves may have no reference, so the
                // analytical model is asked for one with a selector that covers the whole curve
                // rather than one of its ends.
                if (curve.Reference == null)
                {
                    var selector = new AnalyticalModelSelector(curve, AnalyticalCurveSelector.WholeCurve);
                    geomObjectReference = amodel.GetReference(selector);
                }
                else
                {
                    // A curve that already has a reference keeps it, and no selector is needed.
                    geomObjectReference = curve.Reference;
                }
            }
        }
        return geomObject != null && geomObjectReference != null;
    }

    /// <summary>
    /// Reads the model's geometry with ComputeReferences set from addReference and walks it until
    /// the first Solid. When a solid is found, its first non-null face is returned, and a solid
    /// with no faces ends in null at the bottom. When no solid is found, the model's curve is
    /// returned instead. A null model returns null before any geometry is read.
    /// </summary>
    internal static GeometryObject GetGeometryObject(AnalyticalModel analyticalModel, bool addReference)
    {
        if (analyticalModel == null)
            return null;

        var opt = new Options();
        opt.ComputeReferences = addReference;
        var geom = analyticalModel.get_Geometry(opt);
        bool foundSolid = false;
        GeometryObject res = null;
        var iter = geom.GetEnumerator();
        // Reset places the enumerator before the first item. The loop leaves res on the solid when
        // one is found, or on the last visited object otherwise, which the curve branch then does
        // not use.
        iter.Reset();
        while (iter.MoveNext())
        {
            res = iter.Current;
            if (res is Solid)
            {
                foundSolid = true;
                break;
            }
        }

        if (foundSolid)
        {
            var solid = (Solid)res;
            // Faces are indexed from 0 to Size - 1 and the first non-null one is returned, so the
            // result depends on the face order Revit reports for the solid.
            for (int i = 0; i < solid.Faces.Size; i++)
            {
                Face face = solid.Faces[i];
                if (null != face)
                {
                    return face;
                }
            }
        }
        else
        {
            // Without a solid the model is treated as curve-based and one curve stands for it.
            Curve curve = null;
            // A single-curve model gives its only curve. Otherwise the first of the active curves
            // is taken, and indexing [0] requires that list to hold at least one curve.
            if (analyticalModel.IsSingleCurve())
            {
                curve = analyticalModel.GetCurve();
            }
            else
            {
                var curves = analyticalModel.GetCurves(AnalyticalCurveType.ActiveCurves);
                curve = curves[0];
            }
            return curve;
        }
        return null;
    }

    /// <summary>
    /// Accepts either an analytical model or the element that owns one. An AnalyticalModel is
    /// returned as it is; any other element is asked for its model through GetAnalyticalModel,
    /// which yields null for elements without one. Null in gives null out, which
    /// TryGetAnalyticalModel and the geometry helpers rely on.
    /// </summary>
    internal static AnalyticalModel GetAnalyticalModel(Element element)
    {
        if (element == null)
            return null;

        AnalyticalModel res = null;
        if (element is AnalyticalModel)
        {
            res = (AnalyticalModel)element;
        }
        else
        {
            res = element.GetAnalyticalModel();
        }
        return res;
    }
    #endregion

    #region modelElementsIds
    /// <summary>
    /// Maps integer ids to the ids of the physical elements behind them. An id with no element in
    /// the document is dropped. An element that has an analytical model contributes that model's
    /// GetElementId(), the element the model belongs to. Any other element keeps its own id.
    /// Example: if beam 500 has analytical model 501 and id 999 does not exist, input [501, 500,
    /// 999] yields [500, 500]. A null list or document returns null, not an empty list.
    /// </summary>
    internal static List<int> GetPhysicalModelIds(Document document, List<int> elementsIds)
    {
        if (elementsIds == null || document == null)
            return null;

        var res = new List<int>();
        // Output order follows elementsIds and there is no deduplication, so repeated input ids
        // repeat in the result.
        foreach (var modelElementId in elementsIds)
        {
            Element element;
            if (TryGetElement(document, modelElementId, out element))
            {
                AnalyticalModel modelElement;
                // For a physical element this finds its own analytical model, whose GetElementId
                // points back at the same element, so physical ids pass through unchanged.
                if (TryGetAnalyticalModel(element, out modelElement))
                {
                    res.Add(modelElement.GetElementId().IntegerValue);
                }
                else
                {
                    // The element exists but has no analytical model, so its own id is kept.
                    res.Add(modelElementId);
                }
            }
        }
        return res;
    }

    /// <summary>
    /// Builds a map from each input id to an analytical model id, with -1 marking ids that could
    /// not be resolved. Id 0 maps to 0 without a lookup. A boundary condition maps to its host
    /// element's id. Any other element maps to its analytical model's id, which for an analytical
    /// model is its own id. A null list or document returns null, and an empty list returns an
    /// empty map.
    /// </summary>
    internal static Dictionary<int, int> GetElementAnalyticalModelIds(Document document, List<int> elementIds)
    {
        if (elementIds == null || document == null)
            return null;

        if (elementIds.Count == 0)
            return new Dictionary<int, int>();

        // The capacity is preset to the input count. Repeated input ids write the same key again
        // through the indexer instead of Add, so duplicates collapse without throwing. Example:
        // [500, 500, 0, 999] gives {500: 501, 0: 0, 999: -1} when 500 has analytical model 501 and
        // 999 does not exist.
        var res = new Dictionary<int, int>(elementIds.Count);
        foreach (var elementId in elementIds)
        {
            // -1 stays for missing elements and for elements that are neither boundary conditions
            // nor have an analytical model.
            var analyticalId = -1;
            var key = elementId;
            // Zero skips the document lookup and maps to 0, which keeps it apart from the -1
            // failure value.
            if (elementId == 0)
            {
                analyticalId = 0;
            }
            else
            {
                Element element;
                if (TryGetElement(document, elementId, out element))
                {
                    // For a boundary condition, the id of the element that hosts it is stored
                    // rather than an analytical model of its own.
                    if (element is BoundaryConditions)
                    {
                        analyticalId = (element as BoundaryConditions).HostElement.Id.IntegerValue;
                    }
                    else
                    {
                        AnalyticalModel modelElement;
                        if (TryGetAnalyticalModel(element, out modelElement))
                        {
                            analyticalId = modelElement.Id.IntegerValue;
                        }
                    }
                }
            }
            // Every input id gets an entry, so the map has one key per distinct input id, whether
            // or not it resolved.
            res[key] = analyticalId;
        }
        return res;
    }

    /// <summary>
    /// Converts the integer to an ElementId and looks it up. Returns false when the document is
    /// null or no element has that id, and element is null in both cases.
    /// </summary>
    internal static bool TryGetElement(Document document, int elementId, out Element element)
    {
        element = null;
        if (document == null)
            return false;

        ElementId eleId = new ElementId(elementId);
        element = document.GetElement(eleId);
        return element != null;
    }

    /// <summary>
    /// Wraps GetAnalyticalModel in a Try form: amodel is null exactly when the result is false.
    /// </summary>
    internal static bool TryGetAnalyticalModel(Element element, out AnalyticalModel amodel)
    {
        amodel = GetAnalyticalModel(element);
        return amodel != null;
    }

    /// <summary>
    /// Expands a selection into the ids of both the analytical and the physical side, without
    /// duplicates and in first-seen order. A boundary condition adds only its own id. An analytical
    /// model adds its own id, then its physical element's id. Any other element adds its own id and
    /// its analytical model's id, and is skipped when it has no model. Returns true when at least
    /// one id was collected. Example: for beam 500 with analytical model 501, selecting {500, 501}
    /// yields [500, 501].
    /// </summary>
    internal static bool GetSelectedAnalAndPhyModelElementId(Document doc, ICollection<ElementId> elements,
      out List<ElementId> ids)
    {
        ids = new List<ElementId>();

        // Each Contains check scans ids from the start; together they keep first-seen order while
        // rejecting repeats.
        foreach (var elementId in elements)
        {
            var elem = doc.GetElement(elementId);
            if (elem is BoundaryConditions)
            {
                // The boundary condition's own id is recorded, not its host's, unlike
                // GetSelectedModelElementId below.
                var analyticalId = (elem as BoundaryConditions).Id;
                if (!ids.Contains(analyticalId))
                    ids.Add(analyticalId);
            }
            else
            {
                if (elem is AnalyticalModel)
                {
                    var amodel = elem as AnalyticalModel;
                    if (!ids.Contains(amodel.Id))
                        ids.Add(amodel.Id);

                    // GetElementId on the analytical model gives the physical element it belongs
                    // to, so both halves of the pair end up in ids.
                    var phyId = amodel.GetElementId();
                    if (!ids.Contains(phyId))
                        ids.Add(phyId);
                }
                else
                {
                    // Elements without an analytical model add nothing, not even their own id.
                    var amodel = elem.GetAnalyticalModel();
                    if (amodel != null)
                    {
                        if (!ids.Contains(elem.Id))
                            ids.Add(elem.Id);

                        if (!ids.Contains(amodel.Id))
                            ids.Add(amodel.Id);
                    }
                }
            }
        }

        return ids.Count > 0;
    }

    /// <summary>
    /// Turns a selection into physical element ids as integers, without duplicates and in
    /// first-seen order. A boundary condition is replaced by the physical element behind its host,
    /// an analytical model by its physical element, and any other element keeps its own id. An
    /// empty selection returns false at once. Otherwise every element adds or matches an entry, so
    /// a non-empty selection returns true.
    /// </summary>
    internal static bool GetSelectedModelElementId(Document doc, ICollection<ElementId> elements,
      out List<int> ids)
    {
        ids = new List<int>();
        if (elements.Count == 0)
            return false;

        foreach (var elementId in elements)
        {
            var elem = doc.GetElement(elementId);
            // The selected id itself is the default; only the two branches below replace it.
            var modelId = elementId.IntegerValue;
            if (elem is BoundaryConditions)
            {
                // The host is used through GetElementId, the analytical-model call that yields the
                // physical element, so the result is the physical element behind the host.
                var amodel = (elem as BoundaryConditions).HostElement;
                modelId = amodel.GetElementId().IntegerValue;
            }
            else if (elem is AnalyticalModel)
            {
                var amodel = elem as AnalyticalModel;
                modelId = amodel.GetElementId().IntegerValue;
            }
            // Duplicates collapse here: a physical element selected together with its analytical
            // model adds its id once.
            if (!ids.Contains(modelId))
                ids.Add(modelId);
        }
        return ids.Count > 0;
    }

    /// <summary>
    /// Lists the ids of elements of one class visible in the view and copies them into a new list;
    /// returns true when there is at least one. The view's own Document is queried, so no document
    /// argument is needed.
    /// </summary>
    internal static bool GetVisibleModelElementId(View view, Type type, out List<ElementId> ids)
    {
        ids = new List<ElementId>();
        var collector = new FilteredElementCollector(view.Document, view.Id);
        var filter = new ElementClassFilter(type);
        var eleids = collector.WherePasses(filter).ToElementIds();

        foreach (var eleid in eleids)
        {
            ids.Add(eleid);
        }
        return ids.Count > 0;
    }

    /// <summary>
    /// Works like the single-class overload, but joins two classes with an OR filter and returns
    /// integer ids; an element that matches either class appears once, because the collector visits
    /// each element once.
    /// </summary>
    internal static bool GetVisibleModelElementId(View view, Type type1, Type type2, out List<int> ids)
    {
        ids = new List<int>();
        var collector = new FilteredElementCollector(view.Document, view.Id);
        var filter1 = new ElementClassFilter(type1);
        var filter2 = new ElementClassFilter(type2);
        var filter = new LogicalOrFilter(filter1, filter2);
        var eleids = collector.WherePasses(filter).ToElementIds();

        foreach (var eleid in eleids)
        {
            ids.Add(eleid.IntegerValue);
        }
        return ids.Count > 0;
    }

    /// <summary>
    /// Returns integer ids of the visible elements of one class, followed by the host ids of every
    /// boundary condition visible in the view. The first pass cannot repeat ids, so only host ids
    /// are checked against the list. A host already present, for example because it is of the
    /// requested class, is not added twice.
    /// </summary>
    internal static bool GetVisibleModelElementId(View view, Type type, out List<int> ids)
    {
        ids = new List<int>();
        var collector = new FilteredElementCollector(view.Document, view.Id);
        var filter = new ElementClassFilter(type);
        var eleids = collector.WherePasses(filter).ToElementIds();

        foreach (var eleid in eleids)
        {
            ids.Add(eleid.IntegerValue);
        }

        // A new collector is needed because WherePasses narrows the existing one in place, so
        // reusing it would combine both class filters.
        collector = new FilteredElementCollector(view.Document, view.Id);
        filter = new ElementClassFilter(typeof(BoundaryConditions));
        var blems = collector.WherePasses(filter).ToElements();

        foreach (var blem in blems)
        {
            var eleid = (blem as BoundaryConditions).HostElement.Id;
            // -1 is the integer value of an invalid ElementId, meaning the boundary condition has
            // no host; such entries are skipped.
            if (eleid.IntegerValue == -1) continue;
            if (!ids.Contains(eleid.IntegerValue))
                ids.Add(eleid.IntegerValue);
        }

        return ids.Count > 0;
    }
    #endregion

    /// <summary>
    /// Computes a point on the face and a length from the face's longest chords along vector. It
    /// walks each side of the face's UV bounding box in divNum steps and casts a segment through
    /// each sample along vector. It intersects that segment with every edge, pairs the hits into
    /// chords, keeps the midpoints of the longest chords and averages the largest run of them.
    /// Returns false only for a null face. Otherwise point and length always get values, falling
    /// back to the box centre and a fifth of the box diagonal.
    /// </summary>
    internal static bool GetSpanDirection(Face face, XYZ vector, int divNum, out XYZ point, out double length)
    {
        point = null;
        length = 0;

        if (null == face) return false;

        // After normalizing, the probe half-length below is div3 in model units, whatever the
        // length of vector.
        var dir = vector.Normalize();

        // The bounding box is in the face's UV parameter space, so Evaluate turns UV corners into
        // 3D points. origin is the 3D point at the UV centre, which on a trimmed face need not lie
        // inside the face's edges.
        var box = face.GetBoundingBox();
        var origin = face.Evaluate(0.5 * (box.Min + box.Max));

        var pcSec = face.Evaluate(box.Min);
        var pcSec1 = face.Evaluate(box.Max);

        var div0 = box.Min.DistanceTo(box.Max);
        // div3 is the 3D distance between the points at the UV minimum and maximum corners, a
        // diagonal of the face's extent. It sets both the probe length and the default length.
        // Example: on a planar 4 by 3 face whose UV runs in model units, div3 = 5 and the default
        // length is 1.
        var div3 = face.Evaluate(box.Min).DistanceTo(face.Evaluate(box.Max));

        // Holds the longest chord length seen so far. Starting at negative infinity makes the
        // first chord always win, and the IsInfinity check below keeps the equality branch off
        // until then.
        var secondlength = double.NegativeInfinity;

        // These are the defaults returned when the early exit below fires or no chord is found:
        // the UV-centre point and a fifth of div3.
        point = new XYZ(origin.X, origin.Y, origin.Z);
        length = 0.2 * div3;

        // pts holds groups of chord midpoints that share the current longest length; each group is
        // one run of consecutive equal samples.
        List<List<XYZ>> pts = null;

        // The four cases walk the sides of the UV box: from (Umin,Vmax) to (Umax,Vmax), then to
        // (Umax,Vmin), then to (Umin,Vmin), then back up to (Umin,Vmax). Sampling follows the
        // straight 3D line between the evaluated corners, not the face itself.
        for (int i = 0; i < 4; i++)
        {
            XYZ p1, p2;
            // finded is reset for each side, so a run of equal chords never continues from one
            // side into the next. It records that the previous sample extended the current group.
            bool finded = false;
            switch (i)
            {
                case 0:
                    p1 = face.Evaluate(new UV(box.Min.U, box.Max.V));
                    p2 = face.Evaluate(box.Max);
                    break;

                case 1:
                    p1 = face.Evaluate(box.Max);
                    p2 = face.Evaluate(new UV(box.Max.U, box.Min.V));
                    break;

                case 2:
                    p1 = face.Evaluate(new UV(box.Max.U, box.Min.V));
                    p2 = face.Evaluate(box.Min);
                    break;
                default:
                    p1 = face.Evaluate(box.Min);
                    p2 = face.Evaluate(new UV(box.Min.U, box.Max.V));
                    break;
            }

            // step is one divNum-th of the side, and res is one step less a 1e-5 tolerance, so
            // rounding in the repeated additions cannot add an extra sample. Example: a side of
            // length 8 with divNum 4 gives step 2 and samples at distances 8, 6, 4 and 2 from p2,
            // four in all. The end corner is not sampled here, but it is the start of the next
            // side.
            var step = (p2 - p1) / divNum;
            var res = step.GetLength() - 1e-5;
            while (p1.DistanceTo(p2) > res)
            {
                var finish = false;
                // The probe runs div3 to each side of the sample along dir, a length tied to the
                // face's diagonal so it can reach across the face.
                var segment = Line.CreateBound(p1 - dir * div3, p1 + dir * div3);
                // Hits are keyed by their distance from the sample and kept in ascending order, so
                // the nearest hits come first.
                var pts1 = new SortedList<double, XYZ>();

                var iter = face.EdgeLoops.ForwardIterator();
                while (iter.MoveNext() && !finish)
                {
                    // Each edge loop is read as an EdgeArray; the cast gives null for anything
                    // else, and the arr != null check skips that.
                    var arr = iter.Current as EdgeArray;
                    // A face with one edge loop of exactly four edges returns at once with the
                    // defaults, the box centre and 0.2 * div3, so the chord search only runs for
                    // other outlines.
                    if (face.EdgeLoops.Size == 1 && arr.Size == 4)
                    {
                        return true;
                    }

                    if (arr != null)
                    {
                        foreach (Edge edge in arr)
                        {
                            var curve = edge.AsCurve();
                            IntersectionResultArray array;
                            // Only Overlap results supply intersection points here; Disjoint edges
                            // are skipped, and other comparison results add nothing.
                            var rez = curve.Intersect(segment, out array);
                            if (rez == SetComparisonResult.Disjoint)
                            {
                                continue;
                            }
                            else if (rez == SetComparisonResult.Overlap)
                            {
                                // Every intersection point of this edge with the probe is added,
                                // so an edge crossed twice contributes two hits.
                                var iter1 = array.ForwardIterator();
                                while (iter1.MoveNext())
                                {
                                    var res1 = iter1.Current as IntersectionResult;
                                    if (res1 != null)
                                    {
                                        var p = res1.XYZPoint;
                                        var val = p.DistanceTo(p1);
                                        // SortedList.Add throws on a repeated key. A hit at a
                                        // distance already seen, such as a shared vertex reported
                                        // by two edges, therefore ends the edge scan for this
                                        // sample instead; the points found so far are kept.
                                        if (pts1.Keys.Contains(val))
                                        {
                                            finish = true;
                                            break;
                                        }
                                        pts1.Add(val, p);
                                    }
                                }
                            }

                            if (finish)
                                break;
                        }
                    }
                }

                if (!pts1.IsNullOrEmpty())
                {
                    // Hits are paired in sorted order, 0 with 1, 2 with 3 and so on, and the m - 1
                    // bound drops an odd last hit. Example: five hits make two chords and the
                    // fifth is ignored.
                    for (int k = 0, m = pts1.Count(); k < m - 1; k += 2)
                    {
                        // Keys.ElementAt fetches the k-th and (k+1)-th smallest distances, and
                        // their values are the hit points.
                        var p1_ = pts1[pts1.Keys.ElementAt(k)];
                        var p2_ = pts1[pts1.Keys.ElementAt(k + 1)];
                        var dist = (p2_ - p1_).GetLength();
                        // Only the chord midpoint reaches pts; the chord ends are not kept.
                        var mPoint = 0.5 * (p1_ + p2_);
                        bool isAdded = false;
                        // A strictly longer chord discards all earlier groups and starts a new
                        // one. A chord equal to the longest within 1e-10 extends the current group
                        // when the previous sample also matched, or opens a new group otherwise. A
                        // shorter chord only ends the run. Example: chords 3, 5, 5, 5, 4 on one
                        // side end with one group holding the three midpoints of the 5s.
                        if (dist > secondlength)
                        {
                            pts = new List<List<XYZ>>();
                            pts.Add(new List<XYZ>());
                            isAdded = true;
                        }
                        else if (!double.IsInfinity(secondlength) && Math.Abs(dist - secondlength) < 1e-10)
                        {
                            if (!finded)
                                pts.Add(new List<XYZ>());
                            isAdded = true;
                        }
                        else
                        {
                            finded = false;
                            isAdded = false;
                        }

                        if (isAdded)
                        {
                            pts.Last().Add(mPoint);
                            // For equal chords secondlength is rewritten with the same value; it
                            // only grows through the first branch.
                            secondlength = dist;
                            finded = true;
                        }
                    }
                }

                // Moves one step along the straight side; the loop condition compares the
                // remaining distance to p2.
                p1 += step;
            }
        }

        // When no chord was found, pts stays null and the defaults set above are returned with
        // true.
        if (!pts.IsNullOrEmpty())
        {
            var q = 0;
            List<XYZ> inds = null;
            // The group with the most midpoints wins; on a tie the first group built wins, because
            // the comparison is strict.
            foreach (var pts2 in pts)
            {
                if (!pts2.IsNullOrEmpty())
                {
                    if (pts2.Count > q)
                    {
                        q = pts2.Count;
                        inds = pts2;
                    }
                }
            }

            // The chosen midpoints are averaged into point, and length becomes a quarter of the
            // longest chord. Example: midpoints (0,0,0), (2,0,0) and (4,0,0) with chord length 5
            // give point (2,0,0) and length 1.25.
            point = new XYZ();
            foreach (var p in inds)
            {
                point = point + p;
            }
            point = point / inds.Count;
            length = 0.25 * secondlength;
        }
        return true;
    }

    /// <summary>
    /// Provides label text and accuracy for the document's display units, unit lists per unit type,
    /// and cached conversion tables. The only mutable state is unitCache, shared by all callers and
    /// guarded by syncUnitCache.
    /// </summary>
    internal static class Units
    {
        /// <summary>
        /// Lock object for the check-then-build sequence on unitCache in GetDocumentUnits.
        /// </summary>
        private static readonly object syncUnitCache = new object();

        /// <summary>
        /// The outer key is Document.PathName, then unit type, then display unit mapped to a
        /// factor; documents with the same PathName share one entry. SetDocumentUnits creates the
        /// dictionary on first use.
        /// </summary>
        private static Dictionary<string, Dictionary<UnitType, Dictionary<DisplayUnitType, double>>> unitCache;

        /// <summary>
        /// Unit types that SetDocumentUnits adds as schema fields and builds tables for; GetUnits
        /// finds nothing for types outside this list.
        /// </summary>
        private static readonly List<UnitType> definedUnitType = new List<UnitType>()
        {
            UnitType.UT_Length,
            UnitType.UT_Force,
            UnitType.UT_Moment,
            UnitType.UT_LinearForce,
            UnitType.UT_LinearMoment,
            UnitType.UT_Stress
        };

        /// <summary>
        /// Picks the scale label from the document's display unit system: "in" for imperial and
        /// "mm" for anything else. A null document gives an empty string.
        /// </summary>
        internal static string GetScaleUnit(Document doc)
        {
            if (doc == null)
                return String.Empty;

            if (doc.DisplayUnitSystem == DisplayUnit.IMPERIAL)
                return "in";
            else
                return "mm";
        }

        /// <summary>
        /// Maps an external unit-type name to a Revit UnitType by exact, case-sensitive match.
        /// Reaction and load-related names fold onto the plain force or linear-force types, and
        /// "I_UT_OTHER_BAR" returns the caller's resUnitType unchanged. Any unknown or null name
        /// gives UT_Undefined, for which GetUnitExternal returns false.
        /// </summary>
        internal static UnitType GetUnitType(string externalUnitType, UnitType resUnitType)
        {
            switch (externalUnitType)
            {
                case "I_UT_FORCE":
                    return UnitType.UT_Force;
                case "I_UT_MOMENT":
                    return UnitType.UT_Moment;
                case "I_UT_STRESS":
                case "I_UT_LINEAR_STRESS":
                    return UnitType.UT_Stress;
                case "I_UT_DISPLACEMENT":
                case "I_UT_DEFORMATION":
                case "I_UT_BAR_DISPLACEMENT":
                case "I_UT_SURFACE_NODE_DISPLACEMENT":
                    return UnitType.UT_Displacement_Deflection;
                case "I_UT_ROTATION":
                    return UnitType.UT_Rotation;
                case "I_UT_LINEAR_FORCE":
                    return UnitType.UT_LinearForce;
                case "I_UT_LINEAR_MOMENT":
                    return UnitType.UT_LinearMoment;
                // Reaction force and reaction moment use the same types as plain force and moment,
                // so they get the same symbols.
                case "I_UT_REACTION_FORCE":
                    return UnitType.UT_Force;
                case "I_UT_REACTION_MOMENT":
                    return UnitType.UT_Moment;
                // Bar reinforcement is an area, while surface reinforcement and transverse density
                // are area per length.
                case "I_UT_REINF_AREA_BAR":
                    return UnitType.UT_Reinforcement_Area;
                case "I_UT_REINF_AREA_SURFACE":
                case "I_UT_REINF_TRANS_DENSITY":
                    return UnitType.UT_Reinforcement_Area_per_Unit_Length;
                case "I_UT_OTHER_BAR":
                    // The caller's fallback passes through, so the result for this name depends on
                    // the call site.
                    return resUnitType;
                case "I_UT_LTD_LINEAR_BAR":
                    return UnitType.UT_LinearForce;
                case "I_UT_LTD_CONCENTRATED_BAR":
                    return UnitType.UT_Force;
                case "I_UT_LTD_LINEAR_SURFACE":
                    return UnitType.UT_LinearForce;
                case "I_UT_LTD_CONCENTRATED_SURFACE":
                    return UnitType.UT_Force;
                case "I_UT_LTD_LINEAR_REACTIONS":
                    return UnitType.UT_LinearForce;
                case "I_UT_LTD_CONCENTRATED_REACTIONS":
                    return UnitType.UT_Force;
                // The reduction factor is routed to UT_Currency, which GetUnitExternal labels "-"
                // when the document shows that type in currency units.
                case "I_UT_LTD_REDUCTION_FACTOR":
                    return UnitType.UT_Currency;
            }
            return UnitType.UT_Undefined;
        }

        /// <summary>
        /// Looks up the symbol and accuracy the document uses for one unit type by dispatching to
        /// the matching helper below. Each helper reads the document's FormatOptions for its type,
        /// maps DisplayUnits to a short symbol, sets rounding from Accuracy and returns true only
        /// when a symbol was found. Example: forces shown in kilonewtons with accuracy 0.01 give
        /// "kN", 0.01 and true. Types without a case, and a null document, return false with an
        /// empty unit and zero rounding.
        /// </summary>
        internal static bool GetUnitExternal(Document doc, UnitType unitType, out string unit, out double rounding)
        {
            unit = string.Empty;
            rounding = 0;

            if (doc == null)
                return false;

            switch (unitType)
            {
                //Length
                case UnitType.UT_Length:
                    return GetUnitLength(doc, out unit, out rounding);

                //Force
                case UnitType.UT_Force:
                    return GetUnitForce(doc, out unit, out rounding);

                //Linear Force
                case UnitType.UT_LinearForce:
                    return GetUnitLinearForce(doc, out unit, out rounding);

                //Moment
                case UnitType.UT_Moment:
                    return GetUnitMoment(doc, out unit, out rounding);

                //Linear Moment
                case UnitType.UT_LinearMoment:
                    return GetUnitLinearMoment(doc, out unit, out rounding);

                //Stress
                case UnitType.UT_Stress:
                    return GetUnitStress(doc, out unit, out rounding);

                //Displacement Deflection
                case UnitType.UT_Displacement_Deflection:
                    return GetUnitDisplacementDeflection(doc, out unit, out rounding);

                //Rotation
                case UnitType.UT_Rotation:
                    return GetUnitRotation(doc, out unit, out rounding);

                //Reinforcement Area
                case UnitType.UT_Reinforcement_Area:
                    return GetUnitReinfArea(doc, out unit, out rounding);

                //Reinforcement Area per Unit Length
                case UnitType.UT_Reinforcement_Area_per_Unit_Length:
                    return GetUnitLinearReinfArea(doc, out unit, out rounding);

                //Currency
                case UnitType.UT_Currency:
                    return GetUnitCurrency(doc, out unit, out rounding);
            }
            return false;
        }

        /// <summary>
        /// Gives reinforcement area symbols. Display units outside the five listed leave unit
        /// empty, and the call returns false although rounding is still set from Accuracy.
        /// </summary>
        private static bool GetUnitReinfArea(Document doc, out string unit, out double rounding)
        {
            unit = string.Empty;
            rounding = 0;
            if (doc == null)
                return false;

            var formatUnits = doc.GetUnits().GetFormatOptions(UnitType.UT_Reinforcement_Area);
            switch (formatUnits.DisplayUnits)
            {
                case DisplayUnitType.DUT_SQUARE_FEET:
                    unit = "SF";
                    break;
                case DisplayUnitType.DUT_SQUARE_METERS:
                    unit = "m²";
                    break;
                case DisplayUnitType.DUT_SQUARE_INCHES:
                    unit = "in²";
                    break;
                case DisplayUnitType.DUT_SQUARE_CENTIMETERS:
                    unit = "cm²";
                    break;
                case DisplayUnitType.DUT_SQUARE_MILLIMETERS:
                    unit = "mm²";
                    break;
            }
            
            // Accuracy is copied whether or not a symbol matched, so the return value, not
            // rounding, tells whether unit is usable.
            rounding = formatUnits.Accuracy;
            return !String.IsNullOrEmpty(unit);
        }

        /// <summary>
        /// Gives reinforcement area per length symbols. An unmatched display unit returns false,
        /// with rounding still filled in.
        /// </summary>
        private static bool GetUnitLinearReinfArea(Document doc, out string unit, out double rounding)
        {
            unit = string.Empty;
            rounding = 0;
            if (doc == null)
                return false;

            var formatUnits = doc.GetUnits().GetFormatOptions(UnitType.UT_Reinforcement_Area_per_Unit_Length);
            switch (formatUnits.DisplayUnits)
            {
                case DisplayUnitType.DUT_SQUARE_FEET_PER_FOOT:
                    unit = "ft²/ft";
                    break;
                case DisplayUnitType.DUT_SQUARE_INCHES_PER_FOOT:
                    unit = "in²/ft";
                    break;
                case DisplayUnitType.DUT_SQUARE_MILLIMETERS_PER_METER:
                    unit = "mm²/m";
                    break;
                case DisplayUnitType.DUT_SQUARE_CENTIMETERS_PER_METER:
                    unit = "cm²/m";
                    break;
                case DisplayUnitType.DUT_SQUARE_METERS_PER_METER:
                    unit = "m²/m";
                    break;
            }

            rounding = formatUnits.Accuracy;
            return !String.IsNullOrEmpty(unit);
        }

        /// <summary>
        /// Gives stress symbols for the listed display units. Pressure units such as inches of
        /// water, which GetDisplayUnits offers for UT_Stress, have no case here and return false.
        /// </summary>
        private static bool GetUnitStress(Document doc, out string unit, out double rounding)
        {
            unit = string.Empty;
            rounding = 0;
            if (doc == null)
                return false;

            var formatUnits = doc.GetUnits().GetFormatOptions(UnitType.UT_Stress);
            switch (formatUnits.DisplayUnits)
            {
                case DisplayUnitType.DUT_PASCALS:
                    unit = "Pa";
                    break;
                case DisplayUnitType.DUT_KILOPASCALS:
                    unit = "kPa";
                    break;
                case DisplayUnitType.DUT_MEGAPASCALS:
                    unit = "MPa";
                    break;
                case DisplayUnitType.DUT_POUNDS_FORCE_PER_SQUARE_INCH:
                    unit = "psi";
                    break;
                case DisplayUnitType.DUT_BARS:
                    unit = "bar";
                    break;
                case DisplayUnitType.DUT_NEWTONS_PER_SQUARE_METER:
                    unit = "N/m²";
                    break;
                case DisplayUnitType.DUT_DECANEWTONS_PER_SQUARE_METER:
                    unit = "daN/m²";
                    break;
                case DisplayUnitType.DUT_KILONEWTONS_PER_SQUARE_METER:
                    unit = "kN/m²";
                    break;
                case DisplayUnitType.DUT_MEGANEWTONS_PER_SQUARE_METER:
                    unit = "MN/m²";
                    break;
                case DisplayUnitType.DUT_KILONEWTONS_PER_SQUARE_CENTIMETER:
                    unit = "kN/cm²";
                    break;
                case DisplayUnitType.DUT_NEWTONS_PER_SQUARE_MILLIMETER:
                    unit = "N/mm²";
                    break;
                case DisplayUnitType.DUT_KILONEWTONS_PER_SQUARE_MILLIMETER:
                    unit = "kN/mm²";
                    break;
                case DisplayUnitType.DUT_KIPS_PER_SQUARE_FOOT:
                    unit = "ksf";
                    break;
                case DisplayUnitType.DUT_KILOGRAMS_FORCE_PER_SQUARE_METER:
                    unit = "kgf/m²";
                    break;
                case DisplayUnitType.DUT_TONNES_FORCE_PER_SQUARE_METER:
                    unit = "Tf/m²";
                    break;
                case DisplayUnitType.DUT_POUNDS_FORCE_PER_SQUARE_FOOT:
                    unit = "psf";
                    break;
                case DisplayUnitType.DUT_KIPS_PER_SQUARE_INCH:
                    unit = "ksi";
                    break;
            }

            rounding = formatUnits.Accuracy;
            return !String.IsNullOrEmpty(unit);
        }

        /// <summary>
        /// Moment symbols join force and length with a hyphen, for example "kN-m". Unlisted display
        /// units return false.
        /// </summary>
        private static bool GetUnitMoment(Document doc, out string unit, out double rounding)
        {
            unit = string.Empty;
            rounding = 0;
            if (doc == null)
                return false;

            var formatUnits = doc.GetUnits().GetFormatOptions(UnitType.UT_Moment);
            switch (formatUnits.DisplayUnits)
            {
                case DisplayUnitType.DUT_NEWTON_METERS:
                    unit = "N-m";
                    break;
                case DisplayUnitType.DUT_DECANEWTON_METERS:
                    unit = "daN-m";
                    break;
                case DisplayUnitType.DUT_KILONEWTON_METERS:
                    unit = "kN-m";
                    break;
                case DisplayUnitType.DUT_MEGANEWTON_METERS:
                    unit = "MN-m";
                    break;
                case DisplayUnitType.DUT_KIP_FEET:
                    unit = "kip-ft";
                    break;
                case DisplayUnitType.DUT_KILOGRAM_FORCE_METERS:
                    unit = "kgf-m";
                    break;
                case DisplayUnitType.DUT_TONNE_FORCE_METERS:
                    unit = "Tf-m";
                    break;
                case DisplayUnitType.DUT_POUND_FORCE_FEET:
                    unit = "lb-ft";
                    break;
            }

            rounding = formatUnits.Accuracy;
            return !String.IsNullOrEmpty(unit);
        }

        /// <summary>
        /// Moment per length symbols use the hyphen form followed by "/m" or "/ft", for example
        /// "kN-m/m".
        /// </summary>
        private static bool GetUnitLinearMoment(Document doc, out string unit, out double rounding)
        {
            unit = string.Empty;
            rounding = 0;
            if (doc == null)
                return false;

            var formatUnits = doc.GetUnits().GetFormatOptions(UnitType.UT_LinearMoment);
            switch (formatUnits.DisplayUnits)
            {
                case DisplayUnitType.DUT_NEWTON_METERS_PER_METER:
                    unit = "N-m/m";
                    break;
                case DisplayUnitType.DUT_DECANEWTON_METERS_PER_METER:
                    unit = "daN-m/m";
                    break;
                case DisplayUnitType.DUT_KILONEWTON_METERS_PER_METER:
                    unit = "kN-m/m";
                    break;
                case DisplayUnitType.DUT_MEGANEWTON_METERS_PER_METER:
                    unit = "MN-m/m";
                    break;
                case DisplayUnitType.DUT_KIP_FEET_PER_FOOT:
                    unit = "kip-ft/ft";
                    break;
                case DisplayUnitType.DUT_KILOGRAM_FORCE_METERS_PER_METER:
                    unit = "kgf-m/m";
                    break;
                case DisplayUnitType.DUT_TONNE_FORCE_METERS_PER_METER:
                    unit = "Tf-m/m";
                    break;
                case DisplayUnitType.DUT_POUND_FORCE_FEET_PER_FOOT:
                    unit = "lb-ft/ft";
                    break;
            }

            rounding = formatUnits.Accuracy;
            return !String.IsNullOrEmpty(unit);
        }

        /// <summary>
        /// Gives linear force symbols; DUT_KIPS_PER_INCH gives "kip/in", the only per-inch entry.
        /// </summary>
        private static bool GetUnitLinearForce(Document doc, out string unit, out double rounding)
        {
            unit = string.Empty;
            rounding = 0;
            if (doc == null)
                return false;

            var formatUnits = doc.GetUnits().GetFormatOptions(UnitType.UT_LinearForce);

            switch (formatUnits.DisplayUnits)
            {
                case DisplayUnitType.DUT_NEWTONS_PER_METER:
                    unit = "N/m";
                    break;
                case DisplayUnitType.DUT_DECANEWTONS_PER_METER:
                    unit = "daN/m";
                    break;
                case DisplayUnitType.DUT_KILONEWTONS_PER_METER:
                    unit = "kN/m";
                    break;
                case DisplayUnitType.DUT_MEGANEWTONS_PER_METER:
                    unit = "MN/m";
                    break;
                case DisplayUnitType.DUT_KIPS_PER_FOOT:
                    unit = "kip/ft";
                    break;
                case DisplayUnitType.DUT_KILOGRAMS_FORCE_PER_METER:
                    unit = "kgf/m";
                    break;
                case DisplayUnitType.DUT_TONNES_FORCE_PER_METER:
                    unit = "Tf/m";
                    break;
                case DisplayUnitType.DUT_POUNDS_FORCE_PER_FOOT:
                    unit = "lb/ft";
                    break;
                case DisplayUnitType.DUT_KIPS_PER_INCH:
                    unit = "kip/in";
                    break;
            }

            rounding = formatUnits.Accuracy;
            return !String.IsNullOrEmpty(unit);
        }

        /// <summary>
        /// Gives force symbols. Pounds-force is labelled "lb", the same text GetUnitSymbol gives
        /// for UST_LB_FORCE.
        /// </summary>
        private static bool GetUnitForce(Document doc, out string unit, out double rounding)
        {
            unit = string.Empty;
            rounding = 0;
            if (doc == null)
                return false;

            var formatUnits = doc.GetUnits().GetFormatOptions(UnitType.UT_Force);

            var symbol = GetUnitSymbol(formatUnits.UnitSymbol);
            switch (formatUnits.DisplayUnits)
            {
                case DisplayUnitType.DUT_NEWTONS:
                    unit = "N";
                    break;
                case DisplayUnitType.DUT_DECANEWTONS:
                    unit = "daN";
                    break;
                case DisplayUnitType.DUT_KILONEWTONS:
                    unit = "kN";
                    break;
                case DisplayUnitType.DUT_MEGANEWTONS:
                    unit = "MN";
                    break;
                case DisplayUnitType.DUT_KIPS:
                    unit = "kip";
                    break;
                case DisplayUnitType.DUT_KILOGRAMS_FORCE:
                    unit = "kgf";
                    break;
                case DisplayUnitType.DUT_TONNES_FORCE:
                    unit = "Tf";
                    break;
                case DisplayUnitType.DUT_POUNDS_FORCE:
                    unit = "lb";
                    break;
            }

            rounding = formatUnits.Accuracy;
            return !String.IsNullOrEmpty(unit);
        }

        /// <summary>
        /// Only the currency display unit has a label, "-"; any other display unit returns false.
        /// </summary>
        private static bool GetUnitCurrency(Document doc, out string unit, out double rounding)
        {
            unit = string.Empty;
            rounding = 0;
            if (doc == null)
                return false;

            var formatUnits = doc.GetUnits().GetFormatOptions(UnitType.UT_Currency);

            var symbol = GetUnitSymbol(formatUnits.UnitSymbol);
            switch (formatUnits.DisplayUnits)
            {
                case DisplayUnitType.DUT_CURRENCY:
                    unit = "-";
                    break;
            }

            rounding = formatUnits.Accuracy;
            return !String.IsNullOrEmpty(unit);
        }

        /// <summary>
        /// Gives displacement symbols. Feet with fractional inches is labelled "ft" and
        /// meters-centimeters "m", so compound formats are named by their larger unit.
        /// </summary>
        private static bool GetUnitDisplacementDeflection(Document doc, out string unit, out double rounding)
        {
            unit = string.Empty;
            rounding = 0;
            if (doc == null)
                return false;

            var formatUnits = doc.GetUnits().GetFormatOptions(UnitType.UT_Displacement_Deflection);

            switch (formatUnits.DisplayUnits)
            {
                case DisplayUnitType.DUT_DECIMAL_FEET:
                    unit = "ft";
                    break;
                case DisplayUnitType.DUT_FEET_FRACTIONAL_INCHES:
                    unit = "ft";
                    break;
                case DisplayUnitType.DUT_DECIMAL_INCHES:
                    unit = "in";
                    break;
                case DisplayUnitType.DUT_FRACTIONAL_INCHES:
                    unit = "in";
                    break;
                case DisplayUnitType.DUT_METERS:
                    unit = "m";
                    break;
                case DisplayUnitType.DUT_CENTIMETERS:
                    unit = "cm";
                    break;
                case DisplayUnitType.DUT_MILLIMETERS:
                    unit = "mm";
                    break;
                case DisplayUnitType.DUT_METERS_CENTIMETERS:
                    unit = "m";
                    break;
            }

            rounding = formatUnits.Accuracy;
            return !String.IsNullOrEmpty(unit);
        }

        /// <summary>
        /// Gives rotation symbols. Degrees-and-minutes gets an empty string, so it returns false
        /// like an unknown unit even though it has a case.
        /// </summary>
        private static bool GetUnitRotation(Document doc, out string unit, out double rounding)
        {
            unit = string.Empty;
            rounding = 0;
            if (doc == null)
                return false;

            var formatUnits = doc.GetUnits().GetFormatOptions(UnitType.UT_Rotation);

            switch (formatUnits.DisplayUnits)
            {
                case DisplayUnitType.DUT_RADIANS:
                    unit = "rad";
                    break;
                case DisplayUnitType.DUT_GRADS:
                    unit = "grad";
                    break;
                case DisplayUnitType.DUT_DECIMAL_DEGREES:
                    unit = "°";
                    break;
                case DisplayUnitType.DUT_DEGREES_AND_MINUTES:
                    unit = "";
                    break;
            }

            rounding = formatUnits.Accuracy;
            return !String.IsNullOrEmpty(unit);
        }

        /// <summary>
        /// Gives length symbols. Acres and hectares have cases but leave unit empty, so they return
        /// false just as unlisted units do.
        /// </summary>
        private static bool GetUnitLength(Document doc, out string unit, out double rounding)
        {
            unit = string.Empty;
            rounding = 0;
            if (doc == null)
                return false;

            var formatUnits = doc.GetUnits().GetFormatOptions(UnitType.UT_Length);
            switch (formatUnits.DisplayUnits)
            {
                case DisplayUnitType.DUT_MILLIMETERS:
                    unit = "mm";
                    break;
                case DisplayUnitType.DUT_CENTIMETERS:
                    unit = "cm";
                    break;
                case DisplayUnitType.DUT_DECIMETERS:
                    unit = "dm";
                    break;
                case DisplayUnitType.DUT_METERS:
                    unit = "m";
                    break;
                case DisplayUnitType.DUT_METERS_CENTIMETERS:
                    unit = "m";
                    break;
                case DisplayUnitType.DUT_FEET_FRACTIONAL_INCHES:
                    unit = "ft";
                    break;
                case DisplayUnitType.DUT_DECIMAL_FEET:
                    unit = "ft";
                    break;
                case DisplayUnitType.DUT_DECIMAL_INCHES:
                    unit = "in";
                    break;
                case DisplayUnitType.DUT_FRACTIONAL_INCHES:
                    unit = "in";
                    break;
                case DisplayUnitType.DUT_ACRES:
                    break;
                case DisplayUnitType.DUT_HECTARES:
                    break;
            }

            rounding = formatUnits.Accuracy;
            return !String.IsNullOrEmpty(unit);
        }

        /// <summary>
        /// Returns the cached conversion table for one unit type: for each display unit, the
        /// reading of 1.0 base unit in that unit. Returns false when the document is null or the
        /// type has no table, as for every type not in definedUnitType.
        /// </summary>
        private static bool GetUnits(Document doc, UnitType unitType,
          out Dictionary<DisplayUnitType, double> units)
        {
            units = null;
            if (doc == null)
                return false;

            // The first call for a document builds its tables, which creates and erases a
            // temporary schema.
            var unitCache = GetDocumentUnits(doc);

            if (!unitCache.IsNullOrEmpty())
            {
                unitCache.TryGetValue(unitType, out units);
            }

            return !units.IsNullOrEmpty();
        }

        /// <summary>
        /// Returns the cached tables for the document's PathName, building them when the cache has
        /// no entries or none for this path. The check and the build run inside one lock, so two
        /// threads asking for the same document build its tables once. The document must be
        /// non-null; GetUnits checks that before calling.
        /// </summary>
        private static Dictionary<UnitType, Dictionary<DisplayUnitType, double>> GetDocumentUnits(Document doc)
        {
            lock (syncUnitCache)
            {
                if (unitCache.IsNullOrEmpty() || !unitCache.ContainsKey(doc.PathName))
                {
                    SetDocumentUnits(doc);
                }
                // The indexer cannot miss here, because the branch above adds the entry whenever
                // it is absent.
                return unitCache[doc.PathName];
            }
        }

        /// <summary>
        /// Builds the conversion tables for one document and stores them under its PathName,
        /// replacing any earlier entry. It defines a temporary extensible-storage schema with one
        /// double field per defined unit type. It then writes 1.0 in a base unit and reads it back
        /// in each compatible display unit, letting Revit do the conversion, and finally erases the
        /// schema. Its caller in this class holds syncUnitCache.
        /// </summary>
        private static void SetDocumentUnits(Document doc)
        {
            if (doc == null)
                return;

            if (unitCache == null)
            {
                unitCache = new Dictionary<string, Dictionary<UnitType, Dictionary<DisplayUnitType, double>>>();
            }
            // An existing entry is removed first, so the Add below cannot throw on a duplicate
            // key.
            if (unitCache.ContainsKey(doc.PathName))
            {
                unitCache.Remove(doc.PathName);
            }
            unitCache.Add(doc.PathName, new Dictionary<UnitType, Dictionary<DisplayUnitType, double>>());

            // A new GUID each time gives a schema distinct from any already registered, so
            // repeated builds do not collide; the name is only a label.
            var builder = new SchemaBuilder(Guid.NewGuid());
            builder.SetSchemaName("DummySchema");

            foreach (UnitType unitType in definedUnitType)
            {
                if (unitType == UnitType.UT_Undefined)
                    continue;

                // SetUnitType tags each field with its unit type, which lets the entity convert
                // between display units on Set and Get.
                builder.AddSimpleField(unitType.ToString(), typeof(double)).SetUnitType(unitType);
            }

            // Finish registers the schema; an entity can be created from it only after this.
            var schema = builder.Finish();

            // The entity lives only in memory and is never attached to an element; it serves as a
            // converter between display units.
            var entity = new Entity(schema);

            // Tables are built field by field in definedUnitType order, and a field the schema
            // does not return is skipped.
            foreach (UnitType unitType in definedUnitType)
            {
                var field = schema.GetField(unitType.ToString());
                if (field == null)
                    continue;

                // dict collects the factors for this field and is stored even when no display unit
                // passes the filters below.
                var dict = new Dictionary<DisplayUnitType, double>();

                // This is a placeholder base until the first kept unit replaces it. It is never
                // used for a conversion, because the first kept unit takes the dict.Count == 0
                // branch.
                var baseDUT = DisplayUnitType.DUT_1_RATIO;

                // Every DisplayUnitType value is tried and only those the field accepts are kept,
                // so the table follows what Revit reports as compatible.
                foreach (DisplayUnitType displayUnit in Enum.GetValues(typeof(DisplayUnitType)))
                {
                    if (field.CompatibleDisplayUnitType(displayUnit))
                    {
                        // Trims the compatible set by name. For force, length and displacement
                        // fields, display units whose names contain "_PER_" are dropped; for
                        // linear moment, only such names are kept. Example: for UT_LinearMoment,
                        // DUT_KILONEWTON_METERS_PER_METER is kept while DUT_KILONEWTON_METERS is
                        // skipped.
                        if (displayUnit.ToString().Contains("_PER_"))
                        {
                            if (unitType == UnitType.UT_Force || unitType == UnitType.UT_Length ||
                              unitType == UnitType.UT_Displacement_Deflection)
                                continue;
                        }
                        else if (unitType == UnitType.UT_LinearMoment)
                        {
                            continue;
                        }

                        double val;
                        // The first display unit kept becomes the base with factor 1.0, and the
                        // rest are measured against it. Example: if the base were newtons, reading
                        // 1.0 back in kilonewtons would give 0.001, the factor stored for
                        // kilonewtons.
                        if (dict.Count == 0)
                        {
                            baseDUT = displayUnit;
                            val = 1.0;
                        }
                        else
                        {
                            // The base value is written again before every read because Set and
                            // Get share one field; the value itself never changes.
                            entity.Set(unitType.ToString(), 1.0, baseDUT);
                            val = entity.Get<double>(unitType.ToString(), displayUnit);
                        }

                        dict.Add(displayUnit, val);
                    }
                }
                // The lookup by path succeeds because the entry was added near the top of this
                // method.
                unitCache[doc.PathName].Add(unitType, dict);
            }

            // The temporary schema and any entities built on it are erased once every table is
            // read, so only the dictionary keeps the results.
            Schema.EraseSchemaAndAllEntities(schema, false);
        }

        /// <summary>
        /// Turns a UnitSymbolType into display text through a fixed table. Values without a case
        /// fall back to the enum name with "UST_" removed and lower-cased. UST_NONE gives an empty
        /// string, and an exception while formatting also gives an empty string through the catch.
        /// Several symbols share text; for example, UST_LB_MASS and UST_LB_FORCE both give "lb".
        /// </summary>
        public static string GetUnitSymbol(UnitSymbolType symbol)
        {
            try
            {
                switch (symbol)
                {
                    case UnitSymbolType.UST_PER_MILLE:
                        return "‰";
                    case UnitSymbolType.UST_DM:
                        return "dm";
                    case UnitSymbolType.UST_KGM_PER_SQ_M:
                        return "kg/m²";
                    case UnitSymbolType.UST_LB_MASS_PER_SQ_FT:
                        return "lb/ft²";
                    case UnitSymbolType.UST_LB_MASS_PER_FT:
                        return "lb/ft";
                    case UnitSymbolType.UST_SF_PER_MBH:
                        return "SF/MBh";
                    case UnitSymbolType.UST_SF_PER_KBTU_PER_H:
                        return "SF·h/kBtu";
                    case UnitSymbolType.UST_SQ_FT_PER_MBH:
                        return "ft²/MBh";
                    case UnitSymbolType.UST_SQ_FT_PER_KBTU_PER_H:
                        return "ft²·h/kBtu";
                    case UnitSymbolType.UST_WATT_PER_SQ_M_K:
                        return "W/(m²·K)";
                    case UnitSymbolType.UST_BTU_PER_H_SQ_FT_DEGREE_F:
                        return "BTU/(h·ft²·°F)";
                    case UnitSymbolType.UST_SQ_M_K_PER_W:
                        return "(m²·K)/W";
                    case UnitSymbolType.UST_H_SQ_FT_DEGREE_F_PER_BTU:
                        return "(h·ft²·°F)/BTU";
                    case UnitSymbolType.UST_WATT_PER_CU_FT:
                        return "W/ft³";
                    case UnitSymbolType.UST_WATT_PER_CU_M:
                        return "W/m³";
                    case UnitSymbolType.UST_BTU_PER_H_CU_FT:
                        return "Btu/(h·ft³)";
                    case UnitSymbolType.UST_L_PER_S_SQ_M:
                        return "L/(s·m²)";
                    case UnitSymbolType.UST_CFM_PER_CU_FT:
                        return "CFM/ft³";
                    case UnitSymbolType.UST_CFM_PER_CF:
                        return "CFM/CF";
                    case UnitSymbolType.UST_L_PER_S_CU_M:
                        return "L/(s·m³)";
                    case UnitSymbolType.UST_CFM_PER_TON:
                        return "CFM/ton";
                    case UnitSymbolType.UST_L_PER_S_KW:
                        return "L/(s·kW)";
                    case UnitSymbolType.UST_SQ_FT_PER_TON:
                        return "ft²/ton";
                    case UnitSymbolType.UST_SF_PER_TON:
                        return "SF/ton";
                    case UnitSymbolType.UST_SQ_M_PER_KW:
                        return "m²/kW";
                    case UnitSymbolType.UST_LBF:
                        return "lbf";
                    case UnitSymbolType.UST_LB_FORCE_PER_SQ_IN:
                        return "lb/in²";
                    case UnitSymbolType.UST_LB_FORCE_PER_FT:
                        return "lb/ft";
                    case UnitSymbolType.UST_LB_FORCE_PER_FT_SUP_2:
                        return "lb/ft²";
                    case UnitSymbolType.UST_LB_FORCE_DASH_FT:
                        return "lb-ft";
                    case UnitSymbolType.UST_LB_FORCE_DASH_FT_PER_FT:
                        return "lb-ft/ft";
                    case UnitSymbolType.UST_LB_MASS_PER_FT_S:
                        return "lb/ft-s";
                    case UnitSymbolType.UST_LB_MASS_PER_FT_H:
                        return "lb/ft-h";
                    case UnitSymbolType.UST_LB_FORCE_PER_CU_FT:
                        return "lb/ft³";
                    case UnitSymbolType.UST_LBM_PER_FT_H:
                        return "lbm/ft-h";
                    case UnitSymbolType.UST_KSI:
                        return "ksi";
                    case UnitSymbolType.UST_LBF_PER_FT_SUP_2:
                        return "lbf/ft²";
                    case UnitSymbolType.UST_KIP_PER_IN_SUP_2:
                        return "kip/in²";
                    case UnitSymbolType.UST_KIP_PER_FT_SUP_2:
                        return "kip/ft²";
                    case UnitSymbolType.UST_J_PER_KG_CELSIUS:
                        return "J/(kg·°C)";
                    case UnitSymbolType.UST_BTU_PER_H_FT_DEGREE_F:
                        return "BTU/(h·ft·°F)";
                    case UnitSymbolType.UST_BTU_PER_LB_DEGREE_F:
                        return "BTU/(lb·°F)";
                    case UnitSymbolType.UST_BTU_PER_LB:
                        return "BTU/lb";
                    case UnitSymbolType.UST_GR_PER_H_SQ_FT_IN_HG:
                        return "gr/(h·ft²·inHg)";
                    case UnitSymbolType.UST_J_PER_G:
                        return "J/g";
                    case UnitSymbolType.UST_UM_PER_M_C:
                        return "µm/(m·°C)";
                    case UnitSymbolType.UST_UIN_PER_IN_F:
                        return "µin/(in·°F)";
                    case UnitSymbolType.UST_NG_PER_PA_S_SQ_M:
                        return "ng/(Pa·s·m²)";
                    case UnitSymbolType.UST_OHM_M:
                        return "ohm·m";
                    case UnitSymbolType.UST_WATT_PER_M_K:
                        return "W/(m·K)";
                    case UnitSymbolType.UST_J_PER_G_CELSIUS:
                        return "J/(g·°C)";
                    // The _CARET_ variants write exponents with "^", while the _SUP_ variants use
                    // superscript characters, for example "m^2" against "m²".
                    case UnitSymbolType.UST_M_CARET_2:
                        return "m^2";
                    case UnitSymbolType.UST_KIPS_PER_IN:
                        return "kip/in";
                    case UnitSymbolType.UST_KIPS_PER_CU_FT:
                        return "kip/ft³";
                    case UnitSymbolType.UST_KIP_FT_PER_DEGREE:
                        return "kip-ft/°";
                    case UnitSymbolType.UST_KN_M_PER_DEGREE:
                        return "kN-m/°";
                    case UnitSymbolType.UST_KIP_FT_PER_DEGREE_PER_FT:
                        return "kip-ft/°/ft";
                    case UnitSymbolType.UST_KN_M_PER_DEGREE_PER_M:
                        return "kN-m/°/m";
                    case UnitSymbolType.UST_FL:
                        return "fl";
                    case UnitSymbolType.UST_FTL:
                        return "ftL";
                    case UnitSymbolType.UST_CD_PER_SQ_M:
                        return "cd/m²";
                    case UnitSymbolType.UST_CD:
                        return "cd";
                    case UnitSymbolType.UST_LM:
                        return "lm";
                    case UnitSymbolType.UST_VOLTAMPERE:
                        return "VA";
                    case UnitSymbolType.UST_KILOVOLTAMPERE:
                        return "kVA";
                    case UnitSymbolType.UST_HP:
                        return "hp";
                    case UnitSymbolType.UST_L:
                        return "L";
                    case UnitSymbolType.UST_GAL:
                        return "gal";
                    case UnitSymbolType.UST_KN_PER_CM_SUP_2:
                        return "kN/cm²";
                    case UnitSymbolType.UST_N_PER_MM_SUP_2:
                        return "N/mm²";
                    case UnitSymbolType.UST_KN_PER_MM_SUP_2:
                        return "kN/mm²";
                    case UnitSymbolType.UST_INV_DEGREE_F:
                        return "1/°F";
                    case UnitSymbolType.UST_INV_DEGREE_C:
                        return "1/°C";
                    case UnitSymbolType.UST_LBF_PER_CU_FT:
                        return "lbf/ft³";
                    case UnitSymbolType.UST_KIP_PER_IN_SUP_3:
                        return "kip/in³";
                    case UnitSymbolType.UST_KN_PER_M_SUP_3:
                        return "kN/m³";
                    case UnitSymbolType.UST_LM_PER_W:
                        return "lm/W";
                    case UnitSymbolType.UST_CFM_PER_SQ_FT:
                        return "CFM/ft²";
                    case UnitSymbolType.UST_CFM_PER_SF:
                        return "CFM/SF";
                    case UnitSymbolType.UST_LPS_PER_SQ_M:
                        return "LPS/m²";
                    case UnitSymbolType.UST_TON:
                        return "ton";
                    case UnitSymbolType.UST_BTU_PER_H_SQ_FT:
                        return "Btu/(h·ft²)";
                    case UnitSymbolType.UST_M:
                        return "m";
                    case UnitSymbolType.UST_CM:
                        return "cm";
                    case UnitSymbolType.UST_MM:
                        return "mm";
                    case UnitSymbolType.UST_N:
                        return "N";
                    case UnitSymbolType.UST_DA_N:
                        return "daN";
                    case UnitSymbolType.UST_K_N:
                        return "kN";
                    case UnitSymbolType.UST_M_N:
                        return "MN";
                    case UnitSymbolType.UST_N_DASH_M_PER_M:
                        return "N-m/m";
                    case UnitSymbolType.UST_DA_N_DASH_M_PER_M:
                        return "daN-m/m";
                    case UnitSymbolType.UST_K_N_DASH_M_PER_M:
                        return "kN-m/m";
                    case UnitSymbolType.UST_M_N_DASH_M_PER_M:
                        return "MN-m/m";
                    case UnitSymbolType.UST_KIP_DASH_FT_PER_FT:
                        return "kip-ft/ft";
                    case UnitSymbolType.UST_KGF_DASH_M_PER_M:
                        return "kgf-m/m";
                    case UnitSymbolType.UST_TF_DASH_M_PER_M:
                        return "Tf-m/m";
                    case UnitSymbolType.UST_LBF_DASH_FT_PER_FT:
                        return "lbf-ft/ft";
                    case UnitSymbolType.UST_BTU_PER_DEGREE_F:
                        return "BTU/°F";
                    case UnitSymbolType.UST_J_PER_KELVIN:
                        return "J/K";
                    case UnitSymbolType.UST_KJ_PER_KELVIN:
                        return "kJ/K";
                    // Fourth and sixth powers are written with plain digits, for example "cm4",
                    // unlike squares and cubes, which use superscripts.
                    case UnitSymbolType.UST_CM_SUP_4:
                        return "cm4";
                    case UnitSymbolType.UST_CM_SUP_6:
                        return "cm6";
                    case UnitSymbolType.UST_FT_PER_S_SUP_2:
                        return "ft/s²";
                    case UnitSymbolType.UST_FT_SUP_4:
                        return "ft4";
                    case UnitSymbolType.UST_FT_SUP_6:
                        return "ft6";
                    case UnitSymbolType.UST_IN_PER_S_SUP_2:
                        return "in/s²";
                    case UnitSymbolType.UST_IN_SUP_4:
                        return "in4";
                    case UnitSymbolType.UST_IN_SUP_6:
                        return "in6";
                    case UnitSymbolType.UST_KGM:
                        return "kg";
                    case UnitSymbolType.UST_KGM_PER_M:
                        return "kg/m";
                    case UnitSymbolType.UST_KM_PER_S_SUP_2:
                        return "km/s²";
                    case UnitSymbolType.UST_M_PER_S_SUP_2:
                        return "m/s²";
                    case UnitSymbolType.UST_M_SUP_4:
                        return "m4";
                    case UnitSymbolType.UST_M_SUP_6:
                        return "m6";
                    case UnitSymbolType.UST_MI_PER_S_SUP_2:
                        return "mi/s²";
                    case UnitSymbolType.UST_MM_SUP_4:
                        return "mm4";
                    case UnitSymbolType.UST_MM_SUP_6:
                        return "mm6";
                    case UnitSymbolType.UST_LBM:
                        return "lbm";
                    case UnitSymbolType.UST_LBM_PER_FT:
                        return "lbm/ft";
                    case UnitSymbolType.UST_CM_SUP_2_PER_M:
                        return "cm²/m";
                    case UnitSymbolType.UST_FT_SUP_2_PER_FT:
                        return "ft²/ft";
                    case UnitSymbolType.UST_IN_SUP_2_PER_FT:
                        return "in²/ft";
                    case UnitSymbolType.UST_M_SUP_2_PER_M:
                        return "m²/m";
                    case UnitSymbolType.UST_MM_SUP_2_PER_M:
                        return "mm²/m";
                    case UnitSymbolType.UST_TM:
                        return "t";
                    case UnitSymbolType.UST_MS:
                        return "ms";
                    case UnitSymbolType.UST_S:
                        return "s";
                    case UnitSymbolType.UST_MIN:
                        return "min";
                    case UnitSymbolType.UST_H:
                        return "h";
                    case UnitSymbolType.UST_RAD:
                        return "rad";
                    case UnitSymbolType.UST_GRAD:
                        return "grad";
                    case UnitSymbolType.UST_RAD_PER_S:
                        return "rad/s";
                    case UnitSymbolType.UST_KM_PER_H:
                        return "km/h";
                    case UnitSymbolType.UST_MI_PER_H:
                        return "mph";
                    case UnitSymbolType.UST_KJ:
                        return "kJ";
                    case UnitSymbolType.UST_LB_MASS:
                        return "lb";
                    case UnitSymbolType.UST_M_PER_K_N:
                        return "m/kN";
                    case UnitSymbolType.UST_FT_PER_KIP:
                        return "ft/kip";
                    case UnitSymbolType.UST_M_SUP_2_PER_K_N:
                        return "m²/kN";
                    case UnitSymbolType.UST_FT_SUP_2_PER_KIP:
                        return "ft²/kip";
                    case UnitSymbolType.UST_M_SUP_3_PER_K_N:
                        return "m³/kN";
                    case UnitSymbolType.UST_FT_SUP_3_PER_KIP:
                        return "ft³/kip";
                    case UnitSymbolType.UST_INV_K_N:
                        return "1/kN";
                    case UnitSymbolType.UST_INV_KIP:
                        return "1/kip";
                    case UnitSymbolType.UST_KIP:
                        return "kip";
                    case UnitSymbolType.UST_KGF:
                        return "kgf";
                    case UnitSymbolType.UST_TF:
                        return "Tf";
                    case UnitSymbolType.UST_LB_FORCE:
                        return "lb";
                    case UnitSymbolType.UST_N_PER_M:
                        return "N/m";
                    case UnitSymbolType.UST_DA_N_PER_M:
                        return "daN/m";
                    case UnitSymbolType.UST_K_N_PER_M:
                        return "kN/m";
                    case UnitSymbolType.UST_M_N_PER_M:
                        return "MN/m";
                    case UnitSymbolType.UST_KIP_PER_FT:
                        return "kip/ft";
                    case UnitSymbolType.UST_KGF_PER_M:
                        return "kgf/m";
                    case UnitSymbolType.UST_TF_PER_M:
                        return "Tf/m";
                    case UnitSymbolType.UST_LBF_PER_FT:
                        return "lbf/ft";
                    case UnitSymbolType.UST_N_PER_M_SUP_2:
                        return "N/m²";
                    case UnitSymbolType.UST_DA_N_PER_M_SUP_2:
                        return "daN/m²";
                    case UnitSymbolType.UST_K_N_PER_M_SUP_2:
                        return "kN/m²";
                    case UnitSymbolType.UST_M_N_PER_M_SUP_2:
                        return "MN/m²";
                    case UnitSymbolType.UST_KSF:
                        return "ksf";
                    case UnitSymbolType.UST_KGF_PER_M_SUP_2:
                        return "kgf/m²";
                    case UnitSymbolType.UST_TF_PER_M_SUP_2:
                        return "Tf/m²";
                    case UnitSymbolType.UST_PSF:
                        return "psf";
                    case UnitSymbolType.UST_N_DASH_M:
                        return "N-m";
                    case UnitSymbolType.UST_DA_N_DASH_M:
                        return "daN-m";
                    case UnitSymbolType.UST_K_N_DASH_M:
                        return "kN-m";
                    case UnitSymbolType.UST_M_N_DASH_M:
                        return "MN-m";
                    case UnitSymbolType.UST_KIP_DASH_FT:
                        return "kip-ft";
                    case UnitSymbolType.UST_KGF_DASH_M:
                        return "kgf-m";
                    case UnitSymbolType.UST_TF_DASH_M:
                        return "Tf-m";
                    case UnitSymbolType.UST_LBF_DASH_FT:
                        return "lbf-ft";
                    case UnitSymbolType.UST_M_SUP_3:
                        return "m³";
                    case UnitSymbolType.UST_M_CARET_3:
                        return "m^3";
                    case UnitSymbolType.UST_PERCENT_SIGN:
                        return "%";
                    case UnitSymbolType.UST_CF:
                        return "CF";
                    case UnitSymbolType.UST_SF:
                        return "SF";
                    case UnitSymbolType.UST_M_SUP_2:
                        return "m²";
                    case UnitSymbolType.UST_LF:
                        return "LF";
                    case UnitSymbolType.UST_ACRES:
                        return "acres";
                    case UnitSymbolType.UST_HECTARES:
                        return "hectare";
                    case UnitSymbolType.UST_CY:
                        return "CY";
                    case UnitSymbolType.UST_FT_SUP_2:
                        return "ft²";
                    case UnitSymbolType.UST_FT_CARET_2:
                        return "ft^2";
                    case UnitSymbolType.UST_IN_SUP_2:
                        return "in²";
                    case UnitSymbolType.UST_IN_CARET_2:
                        return "in^2";
                    case UnitSymbolType.UST_CM_SUP_2:
                        return "cm²";
                    case UnitSymbolType.UST_CM_CARET_2:
                        return "cm^2";
                    case UnitSymbolType.UST_MM_SUP_2:
                        return "mm²";
                    case UnitSymbolType.UST_MM_CARET_2:
                        return "mm^2";
                    case UnitSymbolType.UST_FT_SUP_3:
                        return "ft³";
                    case UnitSymbolType.UST_FT_CARET_3:
                        return "ft^3";
                    case UnitSymbolType.UST_IN_SUP_3:
                        return "in³";
                    case UnitSymbolType.UST_IN_CARET_3:
                        return "in^3";
                    case UnitSymbolType.UST_CM_SUP_3:
                        return "cm³";
                    case UnitSymbolType.UST_CM_CARET_3:
                        return "cm^3";
                    case UnitSymbolType.UST_MM_SUP_3:
                        return "mm³";
                    case UnitSymbolType.UST_MM_CARET_3:
                        return "mm^3";
                    case UnitSymbolType.UST_KG_PER_CU_M:
                        return "kg/m³";
                    case UnitSymbolType.UST_LB_MASS_PER_CU_FT:
                        return "lb/ft³";
                    case UnitSymbolType.UST_LBM_PER_CU_FT:
                        return "lbm/ft³";
                    case UnitSymbolType.UST_LB_MASS_PER_CU_IN:
                        return "lb/in³";
                    case UnitSymbolType.UST_LBM_PER_CU_IN:
                        return "lbm/in³";
                    case UnitSymbolType.UST_BTU:
                        return "Btu";
                    case UnitSymbolType.UST_CAL:
                        return "cal";
                    case UnitSymbolType.UST_KCAL:
                        return "kcal";
                    case UnitSymbolType.UST_JOULE:
                        return "J";
                    case UnitSymbolType.UST_KWH:
                        return "kWh";
                    case UnitSymbolType.UST_THERM:
                        return "therm";
                    case UnitSymbolType.UST_IN_WG_PER_100FT:
                        return "in-wg/100ft";
                    case UnitSymbolType.UST_PASCAL_PER_M:
                        return "Pa/m";
                    case UnitSymbolType.UST_WATT:
                        return "W";
                    case UnitSymbolType.UST_KILOWATT:
                        return "kW";
                    case UnitSymbolType.UST_BTU_PER_S:
                        return "Btu/s";
                    case UnitSymbolType.UST_BTU_PER_H:
                        return "Btu/h";
                    case UnitSymbolType.UST_CAL_PER_S:
                        return "cal/s";
                    case UnitSymbolType.UST_KCAL_PER_S:
                        return "kcal/s";
                    case UnitSymbolType.UST_WATT_PER_SQ_FT:
                        return "W/ft²";
                    case UnitSymbolType.UST_WATT_PER_SQ_M:
                        return "W/m²";
                    case UnitSymbolType.UST_IN_WG:
                        return "in-wg";
                    case UnitSymbolType.UST_PASCAL:
                        return "Pa";
                    case UnitSymbolType.UST_KILOPASCAL:
                        return "kPa";
                    case UnitSymbolType.UST_MEGAPASCAL:
                        return "MPa";
                    case UnitSymbolType.UST_PSI:
                        return "psi";
                    case UnitSymbolType.UST_LBF_PER_SQ_IN:
                        return "lbf/in²";
                    case UnitSymbolType.UST_IN_HG:
                        return "inHg";
                    case UnitSymbolType.UST_MM_HG:
                        return "mmHg";
                    case UnitSymbolType.UST_ATM:
                        return "atm";
                    case UnitSymbolType.UST_BAR:
                        return "bar";
                    case UnitSymbolType.UST_DEGREE_F:
                        return "°F";
                    case UnitSymbolType.UST_DEGREE_C:
                        return "°C";
                    case UnitSymbolType.UST_KELVIN:
                        return "K";
                    case UnitSymbolType.UST_DEGREE_R:
                        return "°R";
                    case UnitSymbolType.UST_FT_PER_MIN:
                        return "ft/min";
                    case UnitSymbolType.UST_FPM:
                        return "FPM";
                    case UnitSymbolType.UST_M_PER_S:
                        return "m/s";
                    case UnitSymbolType.UST_CM_PER_MIN:
                        return "cm/min";
                    case UnitSymbolType.UST_CU_FT_PER_MIN:
                        return "ft³/min";
                    case UnitSymbolType.UST_CFM:
                        return "CFM";
                    case UnitSymbolType.UST_L_PER_S:
                        return "L/s";
                    case UnitSymbolType.UST_LPS:
                        return "LPS";
                    case UnitSymbolType.UST_CU_M_PER_S:
                        return "m³/s";
                    case UnitSymbolType.UST_CMS:
                        return "CMS";
                    case UnitSymbolType.UST_CU_M_PER_H:
                        return "m³/h";
                    case UnitSymbolType.UST_CMH:
                        return "CMH";
                    case UnitSymbolType.UST_GAL_PER_MIN:
                        return "gal/min";
                    case UnitSymbolType.UST_GPM:
                        return "GPM";
                    case UnitSymbolType.UST_GAL_PER_H:
                        return "gal/h";
                    case UnitSymbolType.UST_GPH:
                        return "GPH";
                    case UnitSymbolType.UST_AMPERE:
                        return "A";
                    case UnitSymbolType.UST_KILOAMPERE:
                        return "kA";
                    case UnitSymbolType.UST_MILLIAMPERE:
                        return "mA";
                    case UnitSymbolType.UST_VOLT:
                        return "V";
                    case UnitSymbolType.UST_KILOVOLT:
                        return "kV";
                    case UnitSymbolType.UST_MILLIVOLT:
                        return "mV";
                    case UnitSymbolType.UST_HZ:
                        return "Hz";
                    case UnitSymbolType.UST_CPS:
                        return "cps";
                    case UnitSymbolType.UST_LX:
                        return "lx";
                    case UnitSymbolType.UST_FC:
                        return "fc";
                    case UnitSymbolType.UST_FTC:
                        return "Ftc";
                    case UnitSymbolType.UST_FL_LOWERCASE:
                        return "fL";
                    case UnitSymbolType.UST_FEET_PER_100FT:
                        return "Feet/100ft";
                    case UnitSymbolType.UST_FT_H2O:
                        return "ftH2O";
                    // UST_FT gives upper-case "FT" while UST_FEET gives "Feet"; the text is set
                    // per enum value, not by one style.
                    case UnitSymbolType.UST_FT:
                        return "FT";
                    case UnitSymbolType.UST_FEET:
                        return "Feet";
                    case UnitSymbolType.UST_FT_PER_S:
                        return "ft/s";
                    case UnitSymbolType.UST_FPS:
                        return "FPS";
                    case UnitSymbolType.UST_PASCAL_SECOND:
                        return "Pa-s";
                    case UnitSymbolType.UST_LBM_PER_FT_S:
                        return "lbm/ft-s";
                    case UnitSymbolType.UST_CP:
                        return "cP";
                    case UnitSymbolType.UST_PSIG:
                        return "psig";
                    case UnitSymbolType.UST_PSIA:
                        return "psia";
                    case UnitSymbolType.UST_USGPM:
                        return "usgpm";
                    case UnitSymbolType.UST_USGPH:
                        return "usgph";
                    case UnitSymbolType.UST_FTH2O_PER_100FT:
                        return "ftH2O/100ft";
                    case UnitSymbolType.UST_FT_PER_100FT:
                        return "FT/100ft";
                    case UnitSymbolType.UST_NONE:
                        return "";
                    // The foot and inch marks are a bare apostrophe and a double quote, with no
                    // letters.
                    case UnitSymbolType.UST_FOOT_SINGLE_QUOTE:
                        return "'";
                    case UnitSymbolType.UST_INCH_DOUBLE_QUOTE:
                        return "\"";
                    default:
                        // Fallback for enum values without a case: a value named UST_ABC_DEF would
                        // come back as "abc_def".
                        return symbol.ToString().Replace("UST_", "").ToLower();
                }
            }
            catch
            {
            }
            return String.Empty;
        }

        /// <summary>
        /// Lists candidate display units for a unit type from a fixed table; a type without a case
        /// gets an empty list, never null. Types that share a case share a list, so some lists mix
        /// dimensions. For example, UT_Length also lists reinforcement area per length units, and
        /// UT_Force lists force-length-per-length units. A new list is built on every call, in the
        /// order the units are added.
        /// </summary>
        public static List<DisplayUnitType> GetDisplayUnits(UnitType unitType)
        {
            var displayUnits = new List<DisplayUnitType>();
            switch (unitType)
            {
                // Custom unit types offer only DUT_CUSTOM.
                case UnitType.UT_Custom:
                    displayUnits.Add(DisplayUnitType.DUT_CUSTOM);
                    break;
                // Length-like types, including displacement and reinforcement area per length,
                // share one list of length units followed by area-per-length units and decimeters.
                case UnitType.UT_Length:
                case UnitType.UT_SheetLength:
                case UnitType.UT_HVAC_DuctSize:
                case UnitType.UT_HVAC_Roughness:
                case UnitType.UT_Piping_Roughness:
                case UnitType.UT_PipeSize:
                case UnitType.UT_WireSize:
                case UnitType.UT_DecSheetLength:
                case UnitType.UT_Electrical_CableTraySize:
                case UnitType.UT_Electrical_ConduitSize:
                case UnitType.UT_Reinforcement_Length:
                case UnitType.UT_HVAC_DuctInsulationThickness:
                case UnitType.UT_HVAC_DuctLiningThickness:
                case UnitType.UT_PipeInsulationThickness:
                case UnitType.UT_Bar_Diameter:
                case UnitType.UT_Crack_Width:
                case UnitType.UT_Displacement_Deflection:
                case UnitType.UT_Surface_Area:
                case UnitType.UT_Reinforcement_Area_per_Unit_Length:
                case UnitType.UT_Reinforcement_Cover:
                case UnitType.UT_Reinforcement_Spacing:
                case UnitType.UT_Section_Dimension:
                case UnitType.UT_Section_Property:
                    displayUnits.Add(DisplayUnitType.DUT_METERS);
                    displayUnits.Add(DisplayUnitType.DUT_CENTIMETERS);
                    displayUnits.Add(DisplayUnitType.DUT_MILLIMETERS);
                    displayUnits.Add(DisplayUnitType.DUT_DECIMAL_FEET);
                    displayUnits.Add(DisplayUnitType.DUT_FEET_FRACTIONAL_INCHES);
                    displayUnits.Add(DisplayUnitType.DUT_FRACTIONAL_INCHES);
                    displayUnits.Add(DisplayUnitType.DUT_DECIMAL_INCHES);
                    displayUnits.Add(DisplayUnitType.DUT_METERS_CENTIMETERS);
                    displayUnits.Add(DisplayUnitType.DUT_SQUARE_FEET_PER_FOOT);
                    displayUnits.Add(DisplayUnitType.DUT_SQUARE_INCHES_PER_FOOT);
                    displayUnits.Add(DisplayUnitType.DUT_SQUARE_MILLIMETERS_PER_METER);
                    displayUnits.Add(DisplayUnitType.DUT_SQUARE_CENTIMETERS_PER_METER);
                    displayUnits.Add(DisplayUnitType.DUT_SQUARE_METERS_PER_METER);
                    displayUnits.Add(DisplayUnitType.DUT_DECIMETERS);
                    break;
                // Area-like types, reinforcement area and section area among them, share acres,
                // hectares and five square units.
                case UnitType.UT_Area:
                case UnitType.UT_HVAC_CrossSection:
                case UnitType.UT_Reinforcement_Area:
                case UnitType.UT_Section_Area:
                    displayUnits.Add(DisplayUnitType.DUT_ACRES);
                    displayUnits.Add(DisplayUnitType.DUT_HECTARES);
                    displayUnits.Add(DisplayUnitType.DUT_SQUARE_FEET);
                    displayUnits.Add(DisplayUnitType.DUT_SQUARE_METERS);
                    displayUnits.Add(DisplayUnitType.DUT_SQUARE_INCHES);
                    displayUnits.Add(DisplayUnitType.DUT_SQUARE_CENTIMETERS);
                    displayUnits.Add(DisplayUnitType.DUT_SQUARE_MILLIMETERS);
                    break;
                case UnitType.UT_Volume:
                case UnitType.UT_Piping_Volume:
                case UnitType.UT_Reinforcement_Volume:
                case UnitType.UT_Section_Modulus:
                    displayUnits.Add(DisplayUnitType.DUT_CUBIC_YARDS);
                    displayUnits.Add(DisplayUnitType.DUT_CUBIC_FEET);
                    displayUnits.Add(DisplayUnitType.DUT_CUBIC_METERS);
                    displayUnits.Add(DisplayUnitType.DUT_CUBIC_INCHES);
                    displayUnits.Add(DisplayUnitType.DUT_CUBIC_CENTIMETERS);
                    displayUnits.Add(DisplayUnitType.DUT_CUBIC_MILLIMETERS);
                    displayUnits.Add(DisplayUnitType.DUT_LITERS);
                    displayUnits.Add(DisplayUnitType.DUT_GALLONS_US);
                    break;
                // Angle, site angle and rotation share degrees, degrees-and-minutes, radians and
                // grads, the units GetUnitRotation labels.
                case UnitType.UT_Angle:
                case UnitType.UT_SiteAngle:
                case UnitType.UT_Rotation:
                    displayUnits.Add(DisplayUnitType.DUT_DECIMAL_DEGREES);
                    displayUnits.Add(DisplayUnitType.DUT_DEGREES_AND_MINUTES);
                    displayUnits.Add(DisplayUnitType.DUT_RADIANS);
                    displayUnits.Add(DisplayUnitType.DUT_GRADS);
                    break;
                // Dimensionless types such as number, slope and currency share one list of
                // general, ratio, slope and currency formats, including the DUT_CURRENCY that
                // GetUnitCurrency labels.
                case UnitType.UT_Number:
                case UnitType.UT_Slope:
                case UnitType.UT_HVAC_Slope:
                case UnitType.UT_Piping_Slope:
                case UnitType.UT_Currency:
                case UnitType.UT_HVAC_Factor:
                case UnitType.UT_Electrical_Demand_Factor:
                    displayUnits.Add(DisplayUnitType.DUT_GENERAL);
                    displayUnits.Add(DisplayUnitType.DUT_FIXED);
                    displayUnits.Add(DisplayUnitType.DUT_PERCENTAGE);
                    displayUnits.Add(DisplayUnitType.DUT_RATIO_10);
                    displayUnits.Add(DisplayUnitType.DUT_RATIO_12);
                    displayUnits.Add(DisplayUnitType.DUT_SLOPE_DEGREES);
                    displayUnits.Add(DisplayUnitType.DUT_RISE_OVER_INCHES);
                    displayUnits.Add(DisplayUnitType.DUT_RISE_OVER_FOOT);
                    displayUnits.Add(DisplayUnitType.DUT_RISE_OVER_MMS);
                    displayUnits.Add(DisplayUnitType.DUT_CURRENCY);
                    displayUnits.Add(DisplayUnitType.DUT_RISE_OVER_120_INCHES);
                    displayUnits.Add(DisplayUnitType.DUT_1_RATIO);
                    displayUnits.Add(DisplayUnitType.DUT_RISE_OVER_10_FEET);
                    displayUnits.Add(DisplayUnitType.DUT_PER_MILLE);
                    break;
                case UnitType.UT_HVAC_Density:
                case UnitType.UT_Piping_Density:
                case UnitType.UT_MassDensity:
                    displayUnits.Add(DisplayUnitType.DUT_KILOGRAMS_PER_CUBIC_METER);
                    displayUnits.Add(DisplayUnitType.DUT_POUNDS_MASS_PER_CUBIC_FOOT);
                    displayUnits.Add(DisplayUnitType.DUT_POUNDS_MASS_PER_CUBIC_INCH);
                    break;
                // UT_Moment shares its list with the energy types, so it holds energy units as
                // well as force-length units.
                case UnitType.UT_HVAC_Energy:
                case UnitType.UT_Moment:
                case UnitType.UT_Energy:
                    displayUnits.Add(DisplayUnitType.DUT_BRITISH_THERMAL_UNITS);
                    displayUnits.Add(DisplayUnitType.DUT_CALORIES);
                    displayUnits.Add(DisplayUnitType.DUT_KILOCALORIES);
                    displayUnits.Add(DisplayUnitType.DUT_JOULES);
                    displayUnits.Add(DisplayUnitType.DUT_KILOWATT_HOURS);
                    displayUnits.Add(DisplayUnitType.DUT_THERMS);
                    displayUnits.Add(DisplayUnitType.DUT_NEWTON_METERS);
                    displayUnits.Add(DisplayUnitType.DUT_DECANEWTON_METERS);
                    displayUnits.Add(DisplayUnitType.DUT_KILONEWTON_METERS);
                    displayUnits.Add(DisplayUnitType.DUT_MEGANEWTON_METERS);
                    displayUnits.Add(DisplayUnitType.DUT_KIP_FEET);
                    displayUnits.Add(DisplayUnitType.DUT_KILOGRAM_FORCE_METERS);
                    displayUnits.Add(DisplayUnitType.DUT_TONNE_FORCE_METERS);
                    displayUnits.Add(DisplayUnitType.DUT_POUND_FORCE_FEET);
                    displayUnits.Add(DisplayUnitType.DUT_KILOJOULES);
                    break;
                case UnitType.UT_HVAC_Friction:
                case UnitType.UT_Piping_Friction:
                case UnitType.UT_UnitWeight:
                case UnitType.UT_AreaForcePerLength:
                    displayUnits.Add(DisplayUnitType.DUT_INCHES_OF_WATER_PER_100FT);
                    displayUnits.Add(DisplayUnitType.DUT_PASCALS_PER_METER);
                    displayUnits.Add(DisplayUnitType.DUT_FEET_OF_WATER_PER_100FT);
                    displayUnits.Add(DisplayUnitType.DUT_KILONEWTONS_PER_CUBIC_METER);
                    displayUnits.Add(DisplayUnitType.DUT_POUNDS_FORCE_PER_CUBIC_FOOT);
                    displayUnits.Add(DisplayUnitType.DUT_KIPS_PER_CUBIC_INCH);
                    displayUnits.Add(DisplayUnitType.DUT_KIPS_PER_CUBIC_FOOT);
                    break;
                case UnitType.UT_HVAC_Power:
                case UnitType.UT_HVAC_HeatGain:
                case UnitType.UT_Electrical_Power:
                case UnitType.UT_Electrical_Apparent_Power:
                case UnitType.UT_HVAC_Cooling_Load:
                case UnitType.UT_HVAC_Heating_Load:
                case UnitType.UT_Electrical_Wattage:
                    displayUnits.Add(DisplayUnitType.DUT_WATTS);
                    displayUnits.Add(DisplayUnitType.DUT_KILOWATTS);
                    displayUnits.Add(DisplayUnitType.DUT_BRITISH_THERMAL_UNITS_PER_SECOND);
                    displayUnits.Add(DisplayUnitType.DUT_BRITISH_THERMAL_UNITS_PER_HOUR);
                    displayUnits.Add(DisplayUnitType.DUT_CALORIES_PER_SECOND);
                    displayUnits.Add(DisplayUnitType.DUT_KILOCALORIES_PER_SECOND);
                    displayUnits.Add(DisplayUnitType.DUT_VOLT_AMPERES);
                    displayUnits.Add(DisplayUnitType.DUT_KILOVOLT_AMPERES);
                    displayUnits.Add(DisplayUnitType.DUT_HORSEPOWER);
                    displayUnits.Add(DisplayUnitType.DUT_TON_OF_REFRIGERATION);
                    break;
                case UnitType.UT_HVAC_Power_Density:
                case UnitType.UT_Electrical_Power_Density:
                case UnitType.UT_HVAC_Cooling_Load_Divided_By_Area:
                case UnitType.UT_HVAC_Heating_Load_Divided_By_Area:
                    displayUnits.Add(DisplayUnitType.DUT_WATTS_PER_SQUARE_FOOT);
                    displayUnits.Add(DisplayUnitType.DUT_WATTS_PER_SQUARE_METER);
                    displayUnits.Add(DisplayUnitType.DUT_BRITISH_THERMAL_UNITS_PER_HOUR_SQUARE_FOOT);
                    break;
                // Stress shares its list with the pressure types, so water and mercury column
                // units appear alongside pascals and kips per square inch.
                case UnitType.UT_HVAC_Pressure:
                case UnitType.UT_AreaForce:
                case UnitType.UT_Piping_Pressure:
                case UnitType.UT_Stress:
                case UnitType.UT_LinearForcePerLength:
                    displayUnits.Add(DisplayUnitType.DUT_INCHES_OF_WATER);
                    displayUnits.Add(DisplayUnitType.DUT_PASCALS);
                    displayUnits.Add(DisplayUnitType.DUT_KILOPASCALS);
                    displayUnits.Add(DisplayUnitType.DUT_MEGAPASCALS);
                    displayUnits.Add(DisplayUnitType.DUT_POUNDS_FORCE_PER_SQUARE_INCH);
                    displayUnits.Add(DisplayUnitType.DUT_INCHES_OF_MERCURY);
                    displayUnits.Add(DisplayUnitType.DUT_MILLIMETERS_OF_MERCURY);
                    displayUnits.Add(DisplayUnitType.DUT_ATMOSPHERES);
                    displayUnits.Add(DisplayUnitType.DUT_BARS);
                    displayUnits.Add(DisplayUnitType.DUT_NEWTONS_PER_SQUARE_METER);
                    displayUnits.Add(DisplayUnitType.DUT_DECANEWTONS_PER_SQUARE_METER);
                    displayUnits.Add(DisplayUnitType.DUT_KILONEWTONS_PER_SQUARE_METER);
                    displayUnits.Add(DisplayUnitType.DUT_MEGANEWTONS_PER_SQUARE_METER);
                    displayUnits.Add(DisplayUnitType.DUT_KIPS_PER_SQUARE_FOOT);
                    displayUnits.Add(DisplayUnitType.DUT_KILOGRAMS_FORCE_PER_SQUARE_METER);
                    displayUnits.Add(DisplayUnitType.DUT_TONNES_FORCE_PER_SQUARE_METER);
                    displayUnits.Add(DisplayUnitType.DUT_POUNDS_FORCE_PER_SQUARE_FOOT);
                    displayUnits.Add(DisplayUnitType.DUT_FEET_OF_WATER);
                    displayUnits.Add(DisplayUnitType.DUT_KIPS_PER_SQUARE_INCH);
                    displayUnits.Add(DisplayUnitType.DUT_KILONEWTONS_PER_SQUARE_CENTIMETER);
                    displayUnits.Add(DisplayUnitType.DUT_NEWTONS_PER_SQUARE_MILLIMETER);
                    displayUnits.Add(DisplayUnitType.DUT_KILONEWTONS_PER_SQUARE_MILLIMETER);
                    break;
                case UnitType.UT_HVAC_Temperature:
                case UnitType.UT_Piping_Temperature:
                case UnitType.UT_Color_Temperature:
                case UnitType.UT_Electrical_Temperature:
                    displayUnits.Add(DisplayUnitType.DUT_FAHRENHEIT);
                    displayUnits.Add(DisplayUnitType.DUT_CELSIUS);
                    displayUnits.Add(DisplayUnitType.DUT_KELVIN);
                    displayUnits.Add(DisplayUnitType.DUT_RANKINE);
                    break;
                case UnitType.UT_HVAC_Velocity:
                case UnitType.UT_Piping_Velocity:
                case UnitType.UT_HVAC_Airflow_Density:
                case UnitType.UT_Structural_Velocity:
                    displayUnits.Add(DisplayUnitType.DUT_FEET_PER_MINUTE);
                    displayUnits.Add(DisplayUnitType.DUT_METERS_PER_SECOND);
                    displayUnits.Add(DisplayUnitType.DUT_CENTIMETERS_PER_MINUTE);
                    displayUnits.Add(DisplayUnitType.DUT_FEET_PER_SECOND);
                    displayUnits.Add(DisplayUnitType.DUT_CUBIC_FEET_PER_MINUTE_SQUARE_FOOT);
                    displayUnits.Add(DisplayUnitType.DUT_LITERS_PER_SECOND_SQUARE_METER);
                    displayUnits.Add(DisplayUnitType.DUT_KILOMETERS_PER_HOUR);
                    displayUnits.Add(DisplayUnitType.DUT_MILES_PER_HOUR);
                    break;
                case UnitType.UT_HVAC_Airflow:
                case UnitType.UT_Piping_Flow:
                    displayUnits.Add(DisplayUnitType.DUT_CUBIC_FEET_PER_MINUTE);
                    displayUnits.Add(DisplayUnitType.DUT_LITERS_PER_SECOND);
                    displayUnits.Add(DisplayUnitType.DUT_CUBIC_METERS_PER_SECOND);
                    displayUnits.Add(DisplayUnitType.DUT_CUBIC_METERS_PER_HOUR);
                    displayUnits.Add(DisplayUnitType.DUT_GALLONS_US_PER_MINUTE);
                    displayUnits.Add(DisplayUnitType.DUT_GALLONS_US_PER_HOUR);
                    break;
                case UnitType.UT_Electrical_Current:
                    displayUnits.Add(DisplayUnitType.DUT_AMPERES);
                    displayUnits.Add(DisplayUnitType.DUT_KILOAMPERES);
                    displayUnits.Add(DisplayUnitType.DUT_MILLIAMPERES);
                    break;
                case UnitType.UT_Electrical_Potential:
                    displayUnits.Add(DisplayUnitType.DUT_VOLTS);
                    displayUnits.Add(DisplayUnitType.DUT_KILOVOLTS);
                    displayUnits.Add(DisplayUnitType.DUT_MILLIVOLTS);
                    break;
                // Frequency types share their list with airflow per volume, so airflow-per-volume
                // units appear beside hertz.
                case UnitType.UT_Electrical_Frequency:
                case UnitType.UT_HVAC_Airflow_Divided_By_Volume:
                case UnitType.UT_Structural_Frequency:
                    displayUnits.Add(DisplayUnitType.DUT_HERTZ);
                    displayUnits.Add(DisplayUnitType.DUT_CYCLES_PER_SECOND);
                    displayUnits.Add(DisplayUnitType.DUT_CUBIC_FEET_PER_MINUTE_CUBIC_FOOT);
                    displayUnits.Add(DisplayUnitType.DUT_LITERS_PER_SECOND_CUBIC_METER);
                    break;
                case UnitType.UT_Electrical_Illuminance:
                    displayUnits.Add(DisplayUnitType.DUT_LUX);
                    displayUnits.Add(DisplayUnitType.DUT_FOOTCANDLES);
                    break;
                case UnitType.UT_Electrical_Luminous_Flux:
                    displayUnits.Add(DisplayUnitType.DUT_LUMENS);
                    break;
                // Force, linear moment and weight share one list that holds both plain forces and
                // force-length-per-length units.
                case UnitType.UT_Force:
                case UnitType.UT_LinearMoment:
                case UnitType.UT_Weight:
                    displayUnits.Add(DisplayUnitType.DUT_NEWTONS);
                    displayUnits.Add(DisplayUnitType.DUT_DECANEWTONS);
                    displayUnits.Add(DisplayUnitType.DUT_KILONEWTONS);
                    displayUnits.Add(DisplayUnitType.DUT_MEGANEWTONS);
                    displayUnits.Add(DisplayUnitType.DUT_KIPS);
                    displayUnits.Add(DisplayUnitType.DUT_KILOGRAMS_FORCE);
                    displayUnits.Add(DisplayUnitType.DUT_TONNES_FORCE);
                    displayUnits.Add(DisplayUnitType.DUT_POUNDS_FORCE);
                    displayUnits.Add(DisplayUnitType.DUT_NEWTON_METERS_PER_METER);
                    displayUnits.Add(DisplayUnitType.DUT_DECANEWTON_METERS_PER_METER);
                    displayUnits.Add(DisplayUnitType.DUT_KILONEWTON_METERS_PER_METER);
                    displayUnits.Add(DisplayUnitType.DUT_MEGANEWTON_METERS_PER_METER);
                    displayUnits.Add(DisplayUnitType.DUT_KIP_FEET_PER_FOOT);
                    displayUnits.Add(DisplayUnitType.DUT_KILOGRAM_FORCE_METERS_PER_METER);
                    displayUnits.Add(DisplayUnitType.DUT_TONNE_FORCE_METERS_PER_METER);
                    displayUnits.Add(DisplayUnitType.DUT_POUND_FORCE_FEET_PER_FOOT);
                    break;
                // Linear force types share the force-per-length list, with kips per inch last.
                case UnitType.UT_LinearForce:
                case UnitType.UT_ForcePerLength:
                case UnitType.UT_Weight_per_Unit_Length:
                    displayUnits.Add(DisplayUnitType.DUT_NEWTONS_PER_METER);
                    displayUnits.Add(DisplayUnitType.DUT_DECANEWTONS_PER_METER);
                    displayUnits.Add(DisplayUnitType.DUT_KILONEWTONS_PER_METER);
                    displayUnits.Add(DisplayUnitType.DUT_MEGANEWTONS_PER_METER);
                    displayUnits.Add(DisplayUnitType.DUT_KIPS_PER_FOOT);
                    displayUnits.Add(DisplayUnitType.DUT_KILOGRAMS_FORCE_PER_METER);
                    displayUnits.Add(DisplayUnitType.DUT_TONNES_FORCE_PER_METER);
                    displayUnits.Add(DisplayUnitType.DUT_POUNDS_FORCE_PER_FOOT);
                    displayUnits.Add(DisplayUnitType.DUT_KIPS_PER_INCH);
                    break;
                // The scale types list length-per-force units, such as meters per kilonewton and
                // feet per kip.
                case UnitType.UT_ForceScale:
                case UnitType.UT_LinearMomentScale:
                    displayUnits.Add(DisplayUnitType.DUT_METERS_PER_KILONEWTON);
                    displayUnits.Add(DisplayUnitType.DUT_FEET_PER_KIP);
                    break;
                case UnitType.UT_LinearForceScale:
                case UnitType.UT_HVAC_Airflow_Divided_By_Cooling_Load:
                    displayUnits.Add(DisplayUnitType.DUT_SQUARE_METERS_PER_KILONEWTON);
                    displayUnits.Add(DisplayUnitType.DUT_SQUARE_FEET_PER_KIP);
                    displayUnits.Add(DisplayUnitType.DUT_CUBIC_FEET_PER_MINUTE_TON_OF_REFRIGERATION);
                    displayUnits.Add(DisplayUnitType.DUT_LITERS_PER_SECOND_KILOWATTS);
                    break;
                case UnitType.UT_AreaForceScale:
                    displayUnits.Add(DisplayUnitType.DUT_CUBIC_METERS_PER_KILONEWTON);
                    displayUnits.Add(DisplayUnitType.DUT_CUBIC_FEET_PER_KIP);
                    break;
                case UnitType.UT_MomentScale:
                    displayUnits.Add(DisplayUnitType.DUT_INV_KILONEWTONS);
                    displayUnits.Add(DisplayUnitType.DUT_INV_KIPS);
                    break;
                case UnitType.UT_Piping_Viscosity:
                case UnitType.UT_HVAC_Viscosity:
                    displayUnits.Add(DisplayUnitType.DUT_PASCAL_SECONDS);
                    displayUnits.Add(DisplayUnitType.DUT_POUNDS_MASS_PER_FOOT_SECOND);
                    displayUnits.Add(DisplayUnitType.DUT_CENTIPOISES);
                    displayUnits.Add(DisplayUnitType.DUT_POUNDS_MASS_PER_FOOT_HOUR);
                    break;
                case UnitType.UT_ThermalExpansion:
                    displayUnits.Add(DisplayUnitType.DUT_INV_DEGREES_FAHRENHEIT);
                    displayUnits.Add(DisplayUnitType.DUT_INV_DEGREES_CELSIUS);
                    displayUnits.Add(DisplayUnitType.DUT_MICROMETERS_PER_METER_CELSIUS);
                    displayUnits.Add(DisplayUnitType.DUT_MICROINCHES_PER_INCH_FAHRENHEIT);
                    break;
                case UnitType.UT_ForceLengthPerAngle:
                    displayUnits.Add(DisplayUnitType.DUT_KIP_FEET_PER_DEGREE);
                    displayUnits.Add(DisplayUnitType.DUT_KILONEWTON_METERS_PER_DEGREE);
                    break;
                case UnitType.UT_LinearForceLengthPerAngle:
                    displayUnits.Add(DisplayUnitType.DUT_KIP_FEET_PER_DEGREE_PER_FOOT);
                    displayUnits.Add(DisplayUnitType.DUT_KILONEWTON_METERS_PER_DEGREE_PER_METER);
                    break;
                case UnitType.UT_HVAC_CoefficientOfHeatTransfer:
                    displayUnits.Add(DisplayUnitType.DUT_WATTS_PER_SQUARE_METER_KELVIN);
                    displayUnits.Add(DisplayUnitType.DUT_BRITISH_THERMAL_UNITS_PER_HOUR_SQUARE_FOOT_FAHRENHEIT);
                    break;
                case UnitType.UT_HVAC_Cooling_Load_Divided_By_Volume:
                case UnitType.UT_HVAC_Heating_Load_Divided_By_Volume:
                    displayUnits.Add(DisplayUnitType.DUT_WATTS_PER_CUBIC_FOOT);
                    displayUnits.Add(DisplayUnitType.DUT_WATTS_PER_CUBIC_METER);
                    displayUnits.Add(DisplayUnitType.DUT_BRITISH_THERMAL_UNITS_PER_HOUR_CUBIC_FOOT);
                    break;
                case UnitType.UT_HVAC_Area_Divided_By_Cooling_Load:
                case UnitType.UT_HVAC_Area_Divided_By_Heating_Load:
                    displayUnits.Add(DisplayUnitType.DUT_SQUARE_FEET_PER_TON_OF_REFRIGERATION);
                    displayUnits.Add(DisplayUnitType.DUT_SQUARE_METERS_PER_KILOWATTS);
                    displayUnits.Add(DisplayUnitType.DUT_SQUARE_FEET_PER_THOUSAND_BRITISH_THERMAL_UNITS_PER_HOUR);
                    break;
                case UnitType.UT_Electrical_Efficacy:
                    displayUnits.Add(DisplayUnitType.DUT_LUMENS_PER_WATT);
                    break;
                case UnitType.UT_Electrical_Luminous_Intensity:
                    displayUnits.Add(DisplayUnitType.DUT_CANDELAS);
                    break;
                case UnitType.UT_Electrical_Luminance:
                    displayUnits.Add(DisplayUnitType.DUT_FOOTLAMBERTS);
                    displayUnits.Add(DisplayUnitType.DUT_CANDELAS_PER_SQUARE_METER);
                    break;
                case UnitType.UT_HVAC_ThermalResistance:
                    displayUnits.Add(DisplayUnitType.DUT_HOUR_SQUARE_FOOT_FAHRENHEIT_PER_BRITISH_THERMAL_UNIT);
                    displayUnits.Add(DisplayUnitType.DUT_SQUARE_METER_KELVIN_PER_WATT);
                    break;
                case UnitType.UT_HVAC_ThermalMass:
                    displayUnits.Add(DisplayUnitType.DUT_BRITISH_THERMAL_UNIT_PER_FAHRENHEIT);
                    displayUnits.Add(DisplayUnitType.DUT_JOULES_PER_KELVIN);
                    displayUnits.Add(DisplayUnitType.DUT_KILOJOULES_PER_KELVIN);
                    break;
                case UnitType.UT_Acceleration:
                    displayUnits.Add(DisplayUnitType.DUT_METERS_PER_SECOND_SQUARED);
                    displayUnits.Add(DisplayUnitType.DUT_KILOMETERS_PER_SECOND_SQUARED);
                    displayUnits.Add(DisplayUnitType.DUT_INCHES_PER_SECOND_SQUARED);
                    displayUnits.Add(DisplayUnitType.DUT_FEET_PER_SECOND_SQUARED);
                    displayUnits.Add(DisplayUnitType.DUT_MILES_PER_SECOND_SQUARED);
                    break;
                case UnitType.UT_Mass:
                    displayUnits.Add(DisplayUnitType.DUT_KILOGRAMS_MASS);
                    displayUnits.Add(DisplayUnitType.DUT_TONNES_MASS);
                    displayUnits.Add(DisplayUnitType.DUT_POUNDS_MASS);
                    break;
                case UnitType.UT_Mass_per_Unit_Length:
                    displayUnits.Add(DisplayUnitType.DUT_KILOGRAMS_MASS_PER_METER);
                    displayUnits.Add(DisplayUnitType.DUT_POUNDS_MASS_PER_FOOT);
                    break;
                case UnitType.UT_Moment_of_Inertia:
                    displayUnits.Add(DisplayUnitType.DUT_FEET_TO_THE_FOURTH_POWER);
                    displayUnits.Add(DisplayUnitType.DUT_INCHES_TO_THE_FOURTH_POWER);
                    displayUnits.Add(DisplayUnitType.DUT_MILLIMETERS_TO_THE_FOURTH_POWER);
                    displayUnits.Add(DisplayUnitType.DUT_CENTIMETERS_TO_THE_FOURTH_POWER);
                    displayUnits.Add(DisplayUnitType.DUT_METERS_TO_THE_FOURTH_POWER);
                    break;
                case UnitType.UT_Period:
                    displayUnits.Add(DisplayUnitType.DUT_MILISECONDS);
                    displayUnits.Add(DisplayUnitType.DUT_SECONDS);
                    displayUnits.Add(DisplayUnitType.DUT_MINUTES);
                    displayUnits.Add(DisplayUnitType.DUT_HOURS);
                    break;
                case UnitType.UT_Pulsation:
                    displayUnits.Add(DisplayUnitType.DUT_RADIANS_PER_SECOND);
                    break;
                case UnitType.UT_Warping_Constant:
                    displayUnits.Add(DisplayUnitType.DUT_FEET_TO_THE_SIXTH_POWER);
                    displayUnits.Add(DisplayUnitType.DUT_INCHES_TO_THE_SIXTH_POWER);
                    displayUnits.Add(DisplayUnitType.DUT_MILLIMETERS_TO_THE_SIXTH_POWER);
                    displayUnits.Add(DisplayUnitType.DUT_CENTIMETERS_TO_THE_SIXTH_POWER);
                    displayUnits.Add(DisplayUnitType.DUT_METERS_TO_THE_SIXTH_POWER);
                    break;
                case UnitType.UT_HVAC_ThermalConductivity:
                    displayUnits.Add(DisplayUnitType.DUT_WATTS_PER_METER_KELVIN);
                    displayUnits.Add(DisplayUnitType.DUT_BRITISH_THERMAL_UNITS_PER_HOUR_FOOT_FAHRENHEIT);
                    break;
                case UnitType.UT_HVAC_SpecificHeat:
                    displayUnits.Add(DisplayUnitType.DUT_JOULES_PER_GRAM_CELSIUS);
                    displayUnits.Add(DisplayUnitType.DUT_BRITISH_THERMAL_UNITS_PER_POUND_FAHRENHEIT);
                    displayUnits.Add(DisplayUnitType.DUT_JOULES_PER_KILOGRAM_CELSIUS);
                    break;
                case UnitType.UT_HVAC_SpecificHeatOfVaporization:
                    displayUnits.Add(DisplayUnitType.DUT_JOULES_PER_GRAM);
                    displayUnits.Add(DisplayUnitType.DUT_BRITISH_THERMAL_UNITS_PER_POUND);
                    break;
                case UnitType.UT_HVAC_Permeability:
                    displayUnits.Add(DisplayUnitType.DUT_NANOGRAMS_PER_PASCAL_SECOND_SQUARE_METER);
                    displayUnits.Add(DisplayUnitType.DUT_GRAINS_PER_HOUR_SQUARE_FOOT_INCH_MERCURY);
                    break;
                case UnitType.UT_Electrical_Resistivity:
                    displayUnits.Add(DisplayUnitType.DUT_OHM_METERS);
                    break;
                case UnitType.UT_MassPerUnitArea:
                    displayUnits.Add(DisplayUnitType.DUT_KILOGRAMS_MASS_PER_SQUARE_METER);
                    displayUnits.Add(DisplayUnitType.DUT_POUNDS_MASS_PER_SQUARE_FOOT);
                    break;
            }
            // The list is empty for any unit type without a case above, such as UT_Undefined.
            return displayUnits;
        }
    }
}
