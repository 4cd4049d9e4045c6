/*
 * Sets up what the tests share. TestPointBanks writes the test point bank rows beside the sample
 * bank, and tests that need them take it as a class fixture, so its constructor runs before their
 * first test. PointBankTestHost builds the ImplementationDataObject a host would pass, default
 * account and redemption options, and captures what a call writes to standard error.
 */
using System;
using System.Configuration;
using System.IO;
using MarsFramework.Entities;
using MySqlConnector;
using Obvifen.MMS.Entities.Participant;
using Obvifen.MMS.Entities.Performance;
using Obvifen.MMS.Entities.PointsBank;
using Xunit;

// The stand-in point bank's accounts are shared state: one test at a time
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace DIYPointBankSOAP.Tests
{
    /// <summary>
    /// Adds the test point banks beside the sample one (MariaDB set up by src/Database/setup.sh,
    /// the stand-in point bank on the sample's address); a class fixture of the tests that need them.
    /// </summary>
    public class TestPointBanks
    {
        /// <summary>
        /// The DELETE removes rows left by an earlier run, so the inserts can be repeated.
        /// TestNoAttributes gets a row and no attributes, and TestUnreachable gets port 1, where
        /// the unreachable test needs nothing listening. The last INSERT pairs each of
        /// TestUnreachable and TestRequestHeaders with every DIYSample attribute: TestUnreachable
        /// copies each value as it is, while TestRequestHeaders gets HasRequestHeaders true and
        /// RequestBody_UserName diyheader.
        /// </summary>
        private const string Rows = @"
DELETE FROM DIYPointBank WHERE PointBankName LIKE 'Test%';
INSERT INTO DIYPointBank (PointBankName, PointBankAddress) VALUES ('TestNoAttributes', 'http://127.0.0.1:8090/PointBank');
INSERT INTO DIYPointBank (PointBankName, PointBankAddress) VALUES ('TestUnreachable', 'http://127.0.0.1:1/PointBank');
INSERT INTO DIYPointBank (PointBankName, PointBankAddress) SELECT 'TestRequestHeaders', PointBankAddress FROM DIYPointBank WHERE PointBankName = 'DIYSample';
INSERT INTO DIYPointBankAttributes (DIYPointBankId, AttributeName, AttributeCode, Value)
SELECT t.DIYPointBankId, a.AttributeName, a.AttributeCode,
       CASE WHEN t.PointBankName = 'TestUnreachable' THEN a.Value
            WHEN a.AttributeName = 'HasRequestHeaders' THEN 'true'
            WHEN a.AttributeName = 'RequestBody_UserName' THEN 'diyheader'
            ELSE a.Value END
FROM DIYPointBank t, DIYPointBank s JOIN DIYPointBankAttributes a ON a.DIYPointBankId = s.DIYPointBankId
WHERE s.PointBankName = 'DIYSample' AND t.PointBankName IN ('TestUnreachable', 'TestRequestHeaders');";

        public TestPointBanks()
        {
            // Runs every statement of Rows in one ExecuteNonQuery on the CommerceFulfillment
            // connection from the test configuration.
            using (MySqlConnection connection = new MySqlConnection(ConfigurationManager.ConnectionStrings["CommerceFulfillment"].ConnectionString))
            using (MySqlCommand command = new MySqlCommand(Rows, connection))
            {
                connection.Open();
                command.ExecuteNonQuery();
            }
        }
    }

    /// <summary>
    /// Hands the plug-in what a host hands it.
    /// </summary>
    internal static class PointBankTestHost
    {
        /// <summary>
        /// The default DIYSample picks the sample bank. Other names, such as NoSuchPointBank or
        /// TestUnreachable, reach the plug-in through the DIYPointBankName attribute. Each call
        /// gets new event and transaction ids.
        /// </summary>
        public static ImplementationDataObject Data(object methodData, string pointBankName = "DIYSample")
        {
            ImplementationDataObject data = new ImplementationDataObject();
            data.MethodData = methodData;
            data.appData = new ApplicationData();
            data.appData.Attributes["DIYPointBankName"] = pointBankName;
            data.appData.Attributes["ProgramId"] = "DIY-TEST";
            data.iEvent = new MMSEvent { EventID = Guid.NewGuid(), TransactionID = Guid.NewGuid().ToString(), ClientName = "Tests", Mode = Mode.BEGIN };
            return data;
        }

        /// <summary>
        /// Defaults to account 1001, the one the redeem, cancel and return tests change.
        /// </summary>
        public static ParticipantIdentity Account(string accountIdentifier = "1001", string accountPassword = "pw1001")
        {
            return new ParticipantIdentity { accountIdentifier = accountIdentifier, accountPassword = accountPassword };
        }

        /// <summary>
        /// currentOrderId goes in unchecked, so tests can pass a number, the non-numeric ORDER-1 or
        /// null. invoiceId is built from it, so null gives "INV-". orderTotalAmount is fixed at
        /// 120.
        /// </summary>
        public static RedeemPointsSearchOptions Redeem(long pointAmount, string currentOrderId, double supplementalCashAmount = 0)
        {
            return new RedeemPointsSearchOptions
            {
                participantIdentity = Account(),
                redemptionDetails = new RedemptionDetails
                {
                    orderInformation = new OrderInformation { currentOrderId = currentOrderId, orderTotalAmount = 120 },
                    redemptionInformation = new PointsInformation { pointAmount = pointAmount, supplementalCashAmount = supplementalCashAmount, invoiceId = "INV-" + currentOrderId }
                }
            };
        }

        /// <summary>
        /// Runs a call and answers what it logged.
        /// </summary>
        public static string CaptureLog(Action call)
        {
            // The previous writer is put back in finally even if the call throws. The exception
            // still propagates, and the captured text is then lost.
            TextWriter error = Console.Error;
            StringWriter log = new StringWriter();
            Console.SetError(log);
            try
            {
                call();
            }
            finally
            {
                Console.SetError(error);
            }
            return log.ToString();
        }
    }
}
