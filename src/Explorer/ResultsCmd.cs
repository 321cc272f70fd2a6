using System;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using System.Diagnostics;
using ResultsExplorer.Explorer;

namespace ResultsExplorer.Addin
{
    /// <summary>
    /// Part of the implementation of a external command
    /// </summary>
    [Autodesk.Revit.Attributes.Transaction(Autodesk.Revit.Attributes.TransactionMode.Manual)]
    [Autodesk.Revit.Attributes.Regeneration(Autodesk.Revit.Attributes.RegenerationOption.Manual)]
    public class ResultsCmd : IExternalCommand
    {
        private Guid selectedResultsItemGuid = NotSelectedResultsItemGuid;
        
        /// <summary>
        /// Represents the not seleected result guid
        /// </summary>
        public static Guid NotSelectedResultsItemGuid = Guid.Empty;

        /// <summary>
        /// Gets the active Revit document
        /// </summary>
        public Document Doc
        {
            get;
            private set;
        }

        /// <summary>
        /// The entry point of the command
        /// </summary>
        /// <param name="commandData"></param>
        /// <param name="message"></param>
        /// <param name="elements"></param>
        /// <returns></returns>
        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            // Applies the culture that matches Revit's language before any resources are read. It
            // does nothing until OnStartupInternal has set ForcedCulture.
            StartUpApp.ForceCultureInfo();

            Result result = Result.Failed;
            this.Doc = commandData.Application.ActiveUIDocument.Document;
            try
            {
                // Passes the selected item, or Guid.Empty (NotSelectedResultsItemGuid) when
                // nothing was chosen.
                result = ResultsExplorerClass.Create().Run(commandData.Application.ActiveUIDocument.Document, commandData.Application.ActiveUIDocument.ActiveView, selectedResultsItemGuid, ref message);
            }
            catch (Exception ex)
            {
                // Exceptions become the returned message and Failed, so Revit reports the error
                // instead of the command throwing.
                message = ex.Message;
                Trace.WriteLine(message);
                result = Result.Failed;
            }
            return result;
        }

        /// <summary>
        /// Raised when the results explorer selects a results item
        /// </summary>
        /// <param name="itemGuid">The item Guid</param>
        public void OnSelectedResultsItemGuid(Guid itemGuid)
        {
            selectedResultsItemGuid = itemGuid;
        }
    }
}
