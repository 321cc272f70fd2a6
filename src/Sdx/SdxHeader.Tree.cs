/*
 * Builds a three-level tree of groups, measures and physicals from nested key/value lists. A
 * physical is kept only when its enum value is a key in the header's Result, and a measure or
 * group that ends up with no children is dropped. The three "other" physicals get display names
 * taken by position from the node, bar or surface name lists. A private comparer orders tree
 * groups by their Group value.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ResultsBuilder;
namespace ResultsExplorer.Sdx
{
    public partial class SdxHeader : SdxMultiFormatItem
    {

        public SdxList<SdxTreeGroup> GetTree(
            List<string> measureNode, List<string> measureBar, List<string> measureSurf, 
            SdxHeader header, 
            List<KeyValuePair<SdxData.EGroup, List<KeyValuePair<SdxData.EMeasure, List<SdxData.EPhysical>>>>> data)
        {
            var tree = new SdxList<SdxTreeGroup>(header, "s_tree");
            // loop groups
            foreach (var g in data)
            {
                var group = new SdxTreeGroup(tree, "el") { Group = g.Key };
                // loop measures
                foreach (var m in g.Value)
                {
                    var measure = new SdxTreeMeasure(group, "qnt") { Measure = m.Key };
                    // loop physicals
                    var k = 0;
                    // k is the physical's position in the measure's input list, so it picks which
                    // name list entry applies.
                    foreach (var p in m.Value)
                    {
                        var physical = new SdxTreePhysical(measure, "res") { Physical = p};
                        switch (physical.Physical)
                        {
                            // If k is past the end of the list, entry 0 is used: with two bar
                            // names and k = 3, the name is measureBar[0]. An empty list leaves the
                            // name unset.
                            case SdxData.EPhysical.I_RES_OTHER_BAR:
                                if (measureBar.Count > 0) 
                                    physical.PhysicalName = measureBar[k > measureBar.Count-1 ? 0 :k]; 
                                break;
                            case SdxData.EPhysical.I_RES_OTHER_SURF:
                                if (measureSurf.Count > 0)
                                    physical.PhysicalName = measureSurf[k > measureSurf.Count - 1 ? 0 : k];
                                break;
                            case SdxData.EPhysical.I_RES_OTHER_NODE:
                                if (measureNode.Count > 0)
                                    physical.PhysicalName = measureNode[k > measureNode.Count - 1 ? 0 : k];
                                break;
                        }

                        // Only physicals with an entry in the header's Result are kept.
                        if (header.Result.ContainsKey((int)physical.Physical))
                        {
                            measure.Add(physical);
                        }
                        // k still advances for skipped physicals, so names keep to input
                        // positions.
                        k++;
                    }
                    // Empty measures and groups are never added to the tree.
                    if (measure.Count > 0)
                    {
                        group.Add(measure);
                    }
                }
                if (group.Count > 0)
                {
                    tree.Add(group);
                }
            }
            return tree;
        }

        private class SdxTreeGroupComparer : IComparer<SdxTreeGroup>
        {
            public int Compare(SdxTreeGroup x, SdxTreeGroup y)
            {
                // Groups compare by the enum's underlying order.
                return x.Group.CompareTo(y.Group);
            }
        }
    }
}
