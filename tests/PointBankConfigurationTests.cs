/*
 * Checks how the plug-in reads its point bank configuration from the database. The first test
 * names a bank with no DIYPointBank row, then the fixture's TestNoAttributes bank, which has a row
 * but no attribute rows, and expects PROCESS_FAILURE and the matching message on standard error
 * each time. The second reads the sample bank's row onto the nested DIYPointBank type to show
 * columns land on nullable properties.
 */
using System.Collections.Generic;
using DIYPointBankSOAP.DataAccess;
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

            // CaptureLog swaps Console.Error for the call, so log holds only what the plug-in
            // wrote to standard error during this one call.
            string log = PointBankTestHost.CaptureLog(() => result = service.PointBalance(PointBankTestHost.Data(PointBankTestHost.Account(), "NoSuchPointBank")));
            Assert.Equal("PROCESS_FAILURE", result.status.StatusMessage);
            Assert.Contains("DIYPointBank is null", log);

            log = PointBankTestHost.CaptureLog(() => result = service.PointBalance(PointBankTestHost.Data(PointBankTestHost.Account(), "TestNoAttributes")));
            Assert.Equal("PROCESS_FAILURE", result.status.StatusMessage);
            Assert.Contains("DIYPointBankAttributes is null", log);
        }

        /// <summary>
        /// The sample point bank's row read onto nullable properties: the procedure is named after the type.
        /// </summary>
        public class DIYPointBank
        {
            public int? DIYPointBankId { get; set; }
            public bool? CertificateRequired { get; set; }
        }

        [Fact]
        public void ColumnsMapOntoNullableProperties()
        {
            DIYPointBank pointBank = new SqlStoredProcedureDataAccess<DIYPointBank>().List(new Dictionary<string, object> { { "PointBankName", "DIYSample" } })[0];

            // A null id compared with > 0 gives false, so a column that fails to map fails the
            // test here.
            Assert.True(pointBank.DIYPointBankId > 0);
            // Assert.False on a bool? fails on null as well as on true.
            Assert.False(pointBank.CertificateRequired);
        }
    }
}
