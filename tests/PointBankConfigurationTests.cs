using MarsFramework.Interfaces;
using Obvifen.MMS.Entities.PointsBank;
using Xunit;

namespace DIYPointBankSOAP.Tests
{
    public class PointBankConfigurationTests : IClassFixture<TestPointBanks>
    {
        private readonly IPointsBankImpl service = new DIYPointBankSOAPService();

        [Fact]
        public void PointBankWithoutRowOrAttributeRowsAnswersProcessFailure()
        {
            PointBalanceSearchResult result = null;

            string log = PointBankTestHost.CaptureLog(() => result = service.PointBalance(PointBankTestHost.Data(PointBankTestHost.Account(), "NoSuchPointBank")));
            Assert.Equal("PROCESS_FAILURE", result.status.StatusMessage);
            Assert.Contains("DIYPointBank is null", log);

            log = PointBankTestHost.CaptureLog(() => result = service.PointBalance(PointBankTestHost.Data(PointBankTestHost.Account(), "TestNoAttributes")));
            Assert.Equal("PROCESS_FAILURE", result.status.StatusMessage);
            Assert.Contains("DIYPointBankAttributes is null", log);
        }
    }
}
