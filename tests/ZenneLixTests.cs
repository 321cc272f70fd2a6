using Xunit;

namespace ResultsExplorer.Tests
{
  public class ZenneLixTests
  {
    [Fact]
    public void TruncateCutsAtAWordAndAppendsTheEnd()
    {
      Assert.Equal("Results of...", "Results of the analysis".Truncate(12));
    }
  }
}
