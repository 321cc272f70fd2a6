/*
 * Passes Revit load-combination additions and deletions on to static handlers on
 * ResultsExplorerClass. Deletions are sent first, with only the document's path name. Additions
 * follow with the document object itself. If the document is null, the updater only writes a debug
 * message.
 */
using Autodesk.Revit.DB;
using ResultsExplorer.Explorer;
using ResultsExplorer.Sdx;
using System;
using System.Diagnostics;
using System.Windows.Forms;

namespace ResultsExplorer.Updaters
{
    class LoadsUpdater : IUpdater
    {
        public static Guid UpdaterId = new Guid("372F2CA2-62E6-4815-B096-1B30ABB14BE5");
        public static Guid AddinId = new System.Guid("47598B3B-B687-41FB-BFD3-D94BA5AEC068");

        public void Execute(UpdaterData data)
        {
            var doc = data.GetDocument();

            if (doc == null)
            {
                Debug.WriteLine("LOAD updater : Document is null!");
            }
            else
            {
                // The deleted handler gets doc.PathName rather than the document, and it is called
                // only when the set of deleted ids is non-empty.
                if (data.GetDeletedElementIds().Count > 0)
                {
                    ResultsExplorerClass.OnEvent_Revit_LoadsCombinationDeleted(doc.PathName, data.GetDeletedElementIds());
                }

                // The added ids are fetched again here instead of being stored. The handler runs
                // only when that set is non-empty.
                if (data.GetAddedElementIds().Count > 0)
                    ResultsExplorerClass.OnEvent_Revit_LoadsCombinationAdded(doc, data.GetAddedElementIds());

                Debug.Print("Load combos updated");
            }
        }

        public string GetAdditionalInformation()
        {
            return "Results Explorer loads updater";
        }

        public ChangePriority GetChangePriority()
        {
            return ChangePriority.FloorsRoofsStructuralWalls;
        }

        public UpdaterId GetUpdaterId()
        {
            // Uses the same add-in Guid as the other updaters, paired with this updater's own
            // Guid.
            return new UpdaterId(new AddInId(AddinId), UpdaterId);
        }

        public string GetUpdaterName()
        {
            return "Results Explorer loads updater";
        }
    }
}
