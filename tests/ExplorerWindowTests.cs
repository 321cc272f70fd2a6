using System.Linq;
using System.Windows.Forms;
using Autodesk.Revit.UI;
using Xunit;

namespace ResultsExplorer.Tests
{
  [Collection("WinForms")]
  public class ExplorerWindowTests
  {
    [Fact]
    public void ResultsCmdOpensTheExplorerOnTheDocumentWithItsModelsAnalysesAndLoadCases()
    {
      using (var host = new ExplorerHost())
      {
        Assert.Equal(Result.Succeeded, host.Open());
        Assert.True(host.Pump(() => host.Form != null && host.Find<ComboBox>("cboLoadCase").Items.Count > 0));

        Assert.Equal("Frame", host.Find<ComboBox>("cboModel").Text);
        Assert.Equal("Static", host.Find<ComboBox>("cboAnalysis").Text);
        Assert.Equal("Dead|Live|Env", string.Join("|", host.Find<ComboBox>("cboLoadCase").Items.Cast<object>()));
      }
    }
  }
}
