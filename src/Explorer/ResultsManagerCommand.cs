/*
 * Runs the results manager command and links it to the results explorer. Execute re-registers an
 * assembly resolve handler, then InterExecute subscribes a static handler that records the results
 * guid picked in the manager, passes the explorer's current results guid into the manager, and
 * stores a callback that creates the explorer if needed and then focuses it. The static
 * selectedResultsItemGuid is shared by that handler and the callback, and is reset to the
 * not-selected value before and after the manager runs.
 */
using System;
using System.Reflection;
using Autodesk.Revit.UI;
using Autodesk.Revit.DB;
using ResultsManager;
using ResultsExplorer.Explorer;

namespace ResultsExplorer.Addin
{
    [Autodesk.Revit.Attributes.Transaction(Autodesk.Revit.Attributes.TransactionMode.Manual)]
    [Autodesk.Revit.Attributes.Regeneration(Autodesk.Revit.Attributes.RegenerationOption.Manual)]
    public class ResultsManagerCommand : IExternalCommand
    {
        private static Guid selectedResultsItemGuid = ResultsCmd.NotSelectedResultsItemGuid;
        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            // Removing before adding keeps a single subscription however many times the command
            // runs.
            AppDomain.CurrentDomain.AssemblyResolve -= new ResolveEventHandler(CurrentDomain_AssemblyResolve);
            AppDomain.CurrentDomain.AssemblyResolve += new ResolveEventHandler(CurrentDomain_AssemblyResolve);
            return InterExecute(commandData, ref message, elements);
        }
        
        private static Assembly CurrentDomain_AssemblyResolve(object sender, ResolveEventArgs args)
        {
            return null;
        }

        public Result InterExecute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            Command command = new Command();
            selectedResultsItemGuid = ResultsCmd.NotSelectedResultsItemGuid;
            // Same remove-then-add pattern, so repeated runs don't stack handlers on the static
            // event.
            Command.SelectedResults -= new EventHandler<SelectedResultsEventArgs>(Command_SelectedResults);
            Command.SelectedResults += new EventHandler<SelectedResultsEventArgs>(Command_SelectedResults);
            Guid currentResultsDef = Guid.Empty;

            // initialize add the explorer so when we select the "View Result" we can display the selected result in the explorer
            if (ResultsExplorerClass.IsCreated())
            {
                // Only an existing explorer supplies a results guid; otherwise the manager gets
                // Guid.Empty.
                currentResultsDef = ResultsExplorerClass.Create().GuidToResultsManger();
                ResultsExplorerClass.Instance.ResultsManager_AddSelectedResultsHandler();
            }
            Result result = command.Execute(commandData, currentResultsDef);

            // This action will be invocked when "View Result" selected (see Command.cs)
            Command.ResultsExplorer = new Action(() =>
            {
                // The explorer is created only when none exists, using the Executor's document and
                // active view; a non-success result shows the returned message in an error dialog.
                if (!ResultsExplorerClass.IsCreated())
                {
                    StartUpApp.ForceCultureInfo();
                    try
                    {
                        string msg = "";
                        if (ResultsExplorerClass.Create().Run(Executor.Instance.Document, Executor.Instance.Document.ActiveView, selectedResultsItemGuid, ref msg) != Result.Succeeded)
                            new TaskDialog(Properties.Resources.String_CaptionError) { MainInstruction = msg }.Show();
                        ResultsExplorerClass.Instance.ResultsManager_AddSelectedResultsHandler();
                    }
                    catch (Exception ex)
                    {
                        new TaskDialog(Properties.Resources.String_CaptionError) { MainInstruction = ex.Message }.Show();
                    }
                }
                if (ResultsExplorerClass.IsCreated())
                {
                    ResultsExplorerClass.Instance.Dialog_Focus();
                }
            });
            // The callback reads this static field when it is invoked, not when it was created, so
            // it sees whatever Command_SelectedResults stored last.
            selectedResultsItemGuid = ResultsCmd.NotSelectedResultsItemGuid;
            return result;
        }

        private static void Command_SelectedResults(object sender, SelectedResultsEventArgs e) 
        {
            selectedResultsItemGuid = e.SelectedResultsGuid;
        }
    }
}
