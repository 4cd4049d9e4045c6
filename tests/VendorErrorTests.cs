using MarsFramework.Interfaces;
using Obvifen.MMS.Entities.PointsBank;
using Xunit;

namespace DIYPointBankSOAP.Tests
{
    /// <summary>
    /// The input checks, the vendor's error codes, an unreachable vendor and request headers.
    /// </summary>
    public class VendorErrorTests : IClassFixture<TestPointBanks>
    {
        private readonly IPointsBankImpl service = new DIYPointBankSOAPService();

        [Fact]
        public void InvalidInputIsRefusedBeforeTheVendorCall()
        {
            // ORDER-1 is not a number, so it fails the data type check on currentOrderId with
            // exactly one detailed message.
            RedeemPointsSearchResult redeem = service.RedeemPoints(PointBankTestHost.Data(PointBankTestHost.Redeem(100, "ORDER-1")));
            Assert.Equal("INVALID_DATA_TYPE", redeem.status.StatusMessage);
            Assert.Equal("Invalid data type for currentOrderId", Assert.Single(redeem.status.DetailedMessage));

            // An account identifier of a single space is refused as PARTICIPANT_ERROR.
            PointBalanceSearchResult balance = service.PointBalance(PointBankTestHost.Data(PointBankTestHost.Account(" ")));
            Assert.Equal("PARTICIPANT_ERROR", balance.status.StatusMessage);
        }

        [Fact]
        public void VendorErrorCodesMapToStatusWithTheVendorsMessage()
        {
            RedeemPointsSearchResult insufficient = service.RedeemPoints(PointBankTestHost.Data(PointBankTestHost.Redeem(100000000, "700010")));
            Assert.Equal("PAYMENT_POINTS_ERROR", insufficient.status.StatusMessage);
            Assert.StartsWith("Insufficient points: balance is ", insufficient.status.DisplayMessage);

            PointBalanceSearchResult unknown = service.PointBalance(PointBankTestHost.Data(PointBankTestHost.Account("9999")));
            Assert.Equal("PARTICIPANT_ERROR", unknown.status.StatusMessage);
            Assert.Equal("Account 9999 not found", unknown.status.DisplayMessage);

            // A null order id is expected to end in ORDER_REQUIRED.
            RedeemPointsSearchResult noOrder = service.RedeemPoints(PointBankTestHost.Data(PointBankTestHost.Redeem(100, null)));
            Assert.Equal("ORDER_REQUIRED", noOrder.status.StatusMessage);

            RedeemPointsSearchResult negativeCash = service.RedeemPoints(PointBankTestHost.Data(PointBankTestHost.Redeem(100, "700011", -5)));
            Assert.Equal("PAYMENT_ERROR", negativeCash.status.StatusMessage);
        }

        [Fact]
        public void UnreachablePointBankAnswersSubsystemException()
        {
            // TestUnreachable points at port 1 on 127.0.0.1.
            PointBalanceSearchResult result = service.PointBalance(PointBankTestHost.Data(PointBankTestHost.Account(), "TestUnreachable"));

            Assert.Equal("SUBSYTEM_EXCEPTION", result.status.StatusMessage);
        }

        [Fact]
        public void RequestHeadersReachTheVendor()
        {
            // The stand-in lets the point bank's user diyheader in only with the decrypted ApiKey header
            PointBalanceSearchResult result = service.PointBalance(PointBankTestHost.Data(PointBankTestHost.Account(), "TestRequestHeaders"));

            Assert.Equal("SUCCESS", result.status.StatusMessage);
        }
    }
}
