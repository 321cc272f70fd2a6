/*
 * Implements a Revit dynamic model updater. For each added or deleted element id that still
 * resolves in the document, it pops up a message box with that element's name. Ids that resolve to
 * null are written to debug output and skipped. The updater identifies itself to Revit with its
 * own updater Guid paired with an add-in Guid, and the same add-in Guid appears in the loads and
 * units updaters.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;
using ResultsExplorer.Explorer;
using System;
using System.Diagnostics;
using System.Windows.Forms;

namespace ResultsExplorer.Updaters
{
    class AnalysisDisplayStyleUpdater : IUpdater
    {
        /// <summary>
        /// Revit keys the updater on this pair; changing either Guid makes it a different updater
        /// in Revit's eyes.
        /// </summary>
        public static Guid UpdaterId = new Guid("84467CD3-7704-417B-9A78-DF934A98FD96");
        public static Guid AddinId = new System.Guid("47598B3B-B687-41FB-BFD3-D94BA5AEC068");

        public void Execute(UpdaterData data)
        {
            // Additions are handled before deletions, each in its own pass.
            var added = data.GetAddedElementIds();

            foreach (var id in added)
            {
                var el = data.GetDocument().GetElement(id);

                if (el is null)
                {
                    Debug.WriteLine("ElementType Updater : Element is null!");
                    continue;
                }

                // The message box is modal, so the loop waits at each shown element until the user
                // dismisses it.
                System.Windows.Forms.MessageBox.Show($"GetType  {el.Name}");
            }

            var deleted = data.GetDeletedElementIds();

            // A deleted id is looked up in the document in the same way; when the lookup returns
            // null, the id is only logged.
            foreach (var id in deleted)
            {
                var el = data.GetDocument().GetElement(id);

                if (el is null)
                {
                    Debug.WriteLine("GetType Updater : Element is null!");
                    continue;
                }

                System.Windows.Forms.MessageBox.Show($"GetType  {el.Name}");
            }
        }

        public string GetAdditionalInformation()
        {
            return "Results Explorer Analysis Style Updater updater";
        }

        public ChangePriority GetChangePriority()
        {
            return ChangePriority.FloorsRoofsStructuralWalls;
        }

        /// <summary>
        /// A new UpdaterId is built on each call, but the same two static Guids always yield the
        /// same identity.
        /// </summary>
        public UpdaterId GetUpdaterId()
        {
            return new UpdaterId(new AddInId(AddinId), UpdaterId);
        }

        public string GetUpdaterName()
        {
            return "Results Explorer Analysis Style Updater updater";
        }
    }
}
