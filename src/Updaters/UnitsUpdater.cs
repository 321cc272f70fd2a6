/*
 * Implements a Revit updater that looks only at modified elements. Each modified id is resolved to
 * an element; nulls are logged and skipped. The element's name is compared with "Project Units",
 * and that branch performs no action, so a run has no effect beyond debug output.
 */
using Autodesk.Revit.DB;
using ResultsExplorer.Explorer;
using System;
using System.Diagnostics;
using System.Windows.Forms;

namespace ResultsExplorer.Updaters
{
    class UnitsUpdater : IUpdater
    {
        public static Guid UpdaterId = new Guid("0489675E-B167-4AA7-81E4-01BD70203A1B");
        public static Guid AddinId = new System.Guid("47598B3B-B687-41FB-BFD3-D94BA5AEC068");

        public void Execute(UpdaterData data)
        {
            // Only modified ids are read; added and deleted ids in the same update are never
            // examined.
            var modified = data.GetModifiedElementIds();

            foreach (var id in modified)
            {
                var el = data.GetDocument().GetElement(id);

                if (el is null)
                {
                    Debug.WriteLine("UNITS Updater : Element is null!");
                    continue;
                }

                // String == is an ordinal, case-sensitive comparison, so only an exact name match
                // enters this branch.
                if (el.Name == "Project Units")
                {
                }
            }
        }

        public string GetAdditionalInformation()
        {
            return "Results Explorer units updater";
        }

        public ChangePriority GetChangePriority()
        {
            return ChangePriority.FloorsRoofsStructuralWalls;
        }

        public UpdaterId GetUpdaterId()
        {
            // The identity combines the shared add-in Guid with this updater's own Guid.
            return new UpdaterId(new AddInId(AddinId), UpdaterId);
        }

        public string GetUpdaterName()
        {
            return "Results Explorer units updater";
        }
    }
}
