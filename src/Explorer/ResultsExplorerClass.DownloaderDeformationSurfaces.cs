/*
 * Reads the X, Y and Z deformation surface graphs for one Revit load case from a results package
 * and adds each of their points to the given physical container as an SdxPhysicalValue. It asks
 * for graphs of every element in the package, in metric units, and goes on only when the graph
 * count is a multiple of three. It reads the graphs as consecutive X, Y, Z triples. Add files
 * SdxNode objects in Project_Header.Node by Revit id and then by node id.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Autodesk.Revit.UI;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ResultsBuilder;
using ResultsExplorer;
using ResultsExplorer.Avf;
using ResultsExplorer.Sdx;
using SdxPhysical = ResultsExplorer.Sdx.SdxPhysical;

#endregion //Using Directives

namespace ResultsExplorer.Explorer
{
    public partial class ResultsExplorerClass : AvfClient, IWin32Window, IDisposable
    {
        #region Deformation of surfaces
        protected virtual bool DownloadDeformationSurfaces(
            ResultsPackage package,
              ElementId idRevitCase,
            SdxPhysical physical)
        {
            // Stays false only when the graph count is not a multiple of three; an empty graph
            // list returns true having added nothing.
            bool rc = false;
            
            List<SurfaceResultType> resultTypes
            = new List<SurfaceResultType>();

            // The loop below reads each triple in this X, Y, Z order.
            resultTypes.Add(SurfaceResultType.DeformationX);
            resultTypes.Add(SurfaceResultType.DeformationY);
            resultTypes.Add(SurfaceResultType.DeformationZ);

            ICollection<ElementId>
              meshes = package.ElementIds;
            SurfaceGraphParameters surfaceGraphParam
              = new SurfaceGraphParameters(
                UnitsSystem.Metric);

            IList<SurfaceGraph> surfaceGraphs
              = package.GetSurfaceGraphs(
                meshes,
                new List<ElementId> { idRevitCase },
                resultTypes,
                surfaceGraphParam);

            if (0 == surfaceGraphs.Count % 3)
            {
                rc = true;
                int i = 0;

                for (int s = 0; s < surfaceGraphs.Count; s++
                    )//It should be multiple of 3
                {
                    // Only the first index of each triple does work: with 6 graphs, s=0 reads
                    // graphs 0,1,2 and s=3 reads 3,4,5, while other values of s pass through.
                    if (0 == s % 3)
                    {
                        SurfaceGraph mshX = surfaceGraphs[s];
                        SurfaceGraph mshY = surfaceGraphs[s + 1];
                        SurfaceGraph mshZ = surfaceGraphs[s + 2];

                        // Numbering restarts for each triple, so point p of an element gets IdNode
                        // p+1.
                        i = 0;
                        for (int p = 0; p < surfaceGraphs[s].Points.Count; p++
                            )
                        {
                            i++;
                            SdxPhysicalValue val = new SdxPhysicalValue();
                            // Value holds only the Z component, while ValueXYZ carries all three.
                            val.Value = mshZ.Values[p];
                            val.ValueXYZ = new XYZ(mshX.Values[p], mshY.Values[p], mshZ.Values[p]);
                            val.IdNode = i; 
                            val.IdRevit = surfaceGraphs[s].ElementId.IntegerValue;
                            // Points come from the X graph of the triple, with each coordinate
                            // divided by SdxData.FeetToMeters.
                            XYZ point = new XYZ(surfaceGraphs[s].Points[p].X / SdxData.FeetToMeters, surfaceGraphs[s].Points[p].Y / SdxData.FeetToMeters, surfaceGraphs[s].Points[p].Z / SdxData.FeetToMeters);
                            val.Point = point;
                            physical.Add(val);
                        } // next node
                    }// if s is a multiple of 3 or the first one.
                } //next surface
            }
            return rc;
        }
        #endregion //Deformation of surfaces

        #region Add Node

        /// <summary>
        /// This method adds the node to the project.
        /// </summary>
        private void Add(SdxNode node)
        {
            // Null or invalid nodes are dropped without notice.
            if (null == node || !node.IsValid())
            {
                return;
            }

            if (!Project_Header.Node.ContainsKey(node.IdRevit))
            {
                Project_Header.Node.Add(node.IdRevit, new SortedList<int, SdxNode>());
            }
            // Removing first lets a node with the same Id replace the earlier one, since
            // SortedList.Add throws on a duplicate key.
            if (Project_Header.Node[node.IdRevit].ContainsKey(node.Id))
            {
                Project_Header.Node[node.IdRevit].Remove(node.Id);
            }
            Project_Header.Node[node.IdRevit].Add(node.Id, node);
        }
        #endregion //Add Node
    }
}
