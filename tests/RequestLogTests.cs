/*
 * Runs PointBalance for the default account. It takes the single logged line that starts "Sending
 * PointBalanceRequest to PointBank" and parses the text after its last " | " as the request XML.
 * It expects the user name and account number kept, and both passwords empty.
 */
using System;
using System.Linq;
using System.Xml.Linq;
using MarsFramework.Interfaces;
using Xunit;

namespace DIYPointBankSOAP.Tests
{
    public class RequestLogTests : IClassFixture<TestPointBanks>
    {
        [Fact]
        public void LoggedRequestIsXmlWithTheSensitiveNodesCleared()
        {
            IPointsBankImpl service = new DIYPointBankSOAPService();

            string log = PointBankTestHost.CaptureLog(() => service.PointBalance(PointBankTestHost.Data(PointBankTestHost.Account())));

            // Single throws when no line, or more than one line, has this prefix.
            string entry = log.Split('\n').Single(line => line.StartsWith("Sending PointBalanceRequest to PointBank"));
            // + 3 skips the separator " | " itself.
            XElement request = XElement.Parse(entry.Substring(entry.LastIndexOf(" | ", StringComparison.Ordinal) + 3));
            XNamespace pointsBank = "https://pointsbank.example/PointsBank";
            Assert.Equal("diyclient", (string)request.Element(pointsBank + "authenticate").Element(pointsBank + "userName"));
            Assert.Equal("", (string)request.Element(pointsBank + "authenticate").Element(pointsBank + "password"));
            Assert.Equal("1001", (string)request.Element(pointsBank + "accountNumber"));
            Assert.Equal("", (string)request.Element(pointsBank + "accountPassword"));
        }
    }
}
