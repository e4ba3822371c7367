using Xunit;

namespace teldeRa.Tests
{
    public class HostSmokeTests
    {
        [Fact]
        public void HostStartsListsAndQuits()
        {
            HostRun run = HostRun.Start("list");
            Assert.Contains("Budget review for the Harbour project", run.Output);
            Assert.Contains("stopped", run.Output);
        }
    }
}
