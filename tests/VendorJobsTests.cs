using System.Linq;
using MarsFramework.Interfaces;
using Obvifen.MMS.Entities.Participant;
using Obvifen.MMS.Entities.PointsBank;
using Xunit;

namespace DIYPointBankSOAP.Tests
{
    /// <summary>
    /// The five vendor-backed jobs on the sample point bank, against the stand-in point bank.
    /// </summary>
    public class VendorJobsTests : IClassFixture<TestPointBanks>
    {
        /// <summary>
        /// xUnit makes a new instance of the class for each test, so each test gets its own
        /// plug-in.
        /// </summary>
        private readonly IPointsBankImpl service = new DIYPointBankSOAPService();

        /// <summary>
        /// Reads account 1001's balance. The SUCCESS assert makes a failed read fail the calling
        /// test here rather than at long.Parse.
        /// </summary>
        private long Balance()
        {
            PointBalanceSearchResult result = service.PointBalance(PointBankTestHost.Data(PointBankTestHost.Account()));
            Assert.Equal("SUCCESS", result.status.StatusMessage);
            return long.Parse(result.participant.pointBalance.pointBalance);
        }

        [Fact]
        public void PointBalanceAnswersTheAccountsBalance()
        {
            // Account 1002 is not redeemed or returned by any test here, so its balance stays at
            // 500.
            PointBalanceSearchResult result = service.PointBalance(PointBankTestHost.Data(PointBankTestHost.Account("1002", "pw1002")));

            Assert.Equal("SUCCESS", result.status.StatusMessage);
            Assert.Equal("500", result.participant.pointBalance.pointBalance);
        }

        [Fact]
        public void AccountInfoMapsAccountAndContactDetails()
        {
            AccountInfoSearchResult result = service.AccountInfo(PointBankTestHost.Data(PointBankTestHost.Account()));

            Assert.Equal("SUCCESS", result.status.StatusMessage);
            Obvifen.MMS.Entities.PointsBank.Participant participant = result.participant;
            Assert.Equal("1001", participant.participantIdentity.accountIdentifier);
            Assert.True(participant.participantConfigurations.allowRedemption);
            Assert.Equal(new[] { "ProductSegment=Gold", "ProductSubSegment=Travel" },
                participant.participantIdentity.accountParms.Select(p => p.parmName + "=" + p.parmValue));
            ParticipantDemographics contact = participant.contactInformation.contactInformation;
            // The three names are joined with spaces, so the middle initial must be M alone.
            Assert.Equal("Ada M Lovelace", contact.contactName.firstName + " " + contact.contactName.middleInitial + " " + contact.contactName.lastName);
            Assert.Equal("ada@example.com", contact.emailAddress);
            // Exactly one address is expected, built from the address fields.
            Address address = Assert.Single(contact.addresses);
            Assert.Equal("12 Analytical Way|Suite 3|Springfield|IL|62701|US",
                string.Join("|", address.addressLine1, address.addressLine2, address.city, address.stateProvince, address.postalCode, address.countryCode));
            // Day, night and mobile numbers are expected as HOME, BUSINESS and MOBILE, in that
            // order.
            Assert.Equal(new[] { "HOME 2175550101", "BUSINESS 2175550102", "MOBILE 2175550103" },
                contact.contactNumbers.Select(n => n.phoneType + " " + n.phoneNumber));
        }

        [Fact]
        public void RedeemPointsTakesThePointsOffTheBalance()
        {
            long before = Balance();

            RedeemPointsSearchResult result = service.RedeemPoints(PointBankTestHost.Data(PointBankTestHost.Redeem(1200, "700001")));

            Assert.Equal("SUCCESS", result.status.StatusMessage);
            Assert.False(string.IsNullOrEmpty(result.transactionInformation.transactionReferenceCode));
            Assert.Equal(before - 1200, Balance());
        }

        [Fact]
        public void CancelPointsPutsThePointsBack()
        {
            long before = Balance();

            CancelPointsSearchResult result = service.CancelPoints(PointBankTestHost.Data(new CancelPointsSearchOptions
            {
                participantIdentity = PointBankTestHost.Account(),
                cancelDetails = new CancelDetails
                {
                    cancelInformation = new PointsInformation { pointAmount = 200, invoiceId = "INV-1", originalTransactionId = "T-1" },
                    cancelOrderInformation = new OrderInformation { currentOrderId = "700002", originalOrderId = "700001" }
                }
            }));

            Assert.Equal("SUCCESS", result.status.StatusMessage);
            Assert.False(string.IsNullOrEmpty(result.transactionInformation.transactionReferenceCode));
            Assert.Equal(before + 200, Balance());
        }

        [Fact]
        public void ReturnPointsPutsThePointsBack()
        {
            long before = Balance();

            ReturnPointsSearchResult result = service.ReturnPoints(PointBankTestHost.Data(new ReturnPointsSearchOptions
            {
                participantIdentity = PointBankTestHost.Account(),
                returnDetails = new ReturnDetails
                {
                    returnInformation = new PointsInformation { pointAmount = 300, invoiceId = "INV-1", originalTransactionId = "T-1" },
                    returnOrderInformation = new OrderInformation { currentOrderId = "700003", originalOrderId = "700001" }
                }
            }));

            Assert.Equal("SUCCESS", result.status.StatusMessage);
            Assert.False(string.IsNullOrEmpty(result.transactionInformation.transactionReferenceCode));
            Assert.Equal(before + 300, Balance());
        }
    }
}
