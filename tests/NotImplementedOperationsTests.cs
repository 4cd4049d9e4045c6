/*
 * Checks that IssuePoints, called through the IPointsBankImpl interface on a new plug-in, answers
 * the NOT_IMPLEMENTED status even for empty search options; the using block disposes the plug-in
 * afterwards.
 */
using MarsFramework.Interfaces;
using Obvifen.MMS.Entities.PointsBank;
using Xunit;

namespace DIYPointBankSOAP.Tests
{
    public class NotImplementedOperationsTests
    {
        [Fact]
        public void IssuePointsAnswersNotImplemented()
        {
            using (DIYPointBankSOAPService plugIn = new DIYPointBankSOAPService())
            {
                IPointsBankImpl service = plugIn;
                IssuePointsSearchResult result = service.IssuePoints(PointBankTestHost.Data(new IssuePointsSearchOptions()));

                Assert.Equal("NOT_IMPLEMENTED", result.status.StatusMessage);
            }
        }
    }
}
