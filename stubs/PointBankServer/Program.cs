// Stand-in for the vendor's SOAP point bank service, which can't be had here: SOAP 1.1 over HTTP on 127.0.0.1,
// the operations PointBalance, AccountInfo, RedeemPoints and ReturnPoints as the plug-in's PointBankClient calls
// them, over the clients and accounts of PointBankData.xml, held in memory while it runs.
// Usage: PointBankServer <port>
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Xml.Linq;

namespace PointBankServer
{
    public static class Program
    {
        private static readonly XNamespace Soap = "http://schemas.xmlsoap.org/soap/envelope/";
        private static readonly XNamespace PointsBank = "https://pointsbank.example/PointsBank";
        private static readonly string[] ParticipantFields =
        {
            "firstName", "middleInitial", "lastName", "emailAddress", "addressLine1", "addressLine2", "city",
            "stateProvince", "postalCode", "countryCode", "dayPhoneNumber", "nightPhoneNumber", "mobilePhoneNumber"
        };

        private static XElement data;
        private static readonly string runId = DateTime.UtcNow.ToString("yyyyMMddHHmmss");
        private static int lastTransaction;

        public static void Main(string[] args)
        {
            data = XElement.Load(Path.Combine(AppContext.BaseDirectory, "PointBankData.xml"));
            HttpListener listener = new HttpListener();
            listener.Prefixes.Add("http://127.0.0.1:" + int.Parse(args[0]) + "/");
            listener.Start();
            Console.WriteLine("Stand-in point bank listening on " + listener.Prefixes.First());

            while (true)
            {
                HttpListenerContext context = listener.GetContext();
                XElement envelope = XElement.Load(context.Request.InputStream);
                XElement operation = envelope.Element(Soap + "Body").Elements().First();
                string name = operation.Name.LocalName;
                XElement result;
                try
                {
                    result = Answer(name, operation.Element(PointsBank + "request"), envelope.Element(Soap + "Header"));
                }
                catch (Exception ex)
                {
                    result = Error(99, "Point bank error: " + ex.Message);
                }
                Console.WriteLine("{0}: error code {1}", name, (string)result.Element(PointsBank + "errorCode"));

                XElement answer = new XElement(Soap + "Envelope", new XAttribute(XNamespace.Xmlns + "s", Soap),
                    new XElement(Soap + "Body", new XElement(PointsBank + (name + "Response"),
                        new XElement(PointsBank + (name + "Result"), result.Elements()))));
                byte[] body = Encoding.UTF8.GetBytes(answer.ToString(SaveOptions.DisableFormatting));
                context.Response.ContentType = "text/xml; charset=utf-8";
                context.Response.ContentLength64 = body.Length;
                context.Response.OutputStream.Write(body, 0, body.Length);
                context.Response.Close();
            }
        }

        /// <summary>
        /// Checks the client and the account, then carries out the operation on the account.
        /// </summary>
        private static XElement Answer(string operation, XElement request, XElement header)
        {
            Func<string, string> value = field => (string)request.Element(PointsBank + field) ?? string.Empty;
            XElement authenticate = request.Element(PointsBank + "authenticate");

            XElement client = data.Elements("client").FirstOrDefault(c =>
                (string)c.Attribute("userName") == (string)authenticate?.Element(PointsBank + "userName") &&
                (string)c.Attribute("password") == (string)authenticate?.Element(PointsBank + "password"));
            if (client == null)
                return Error(2, "Authentication failed");
            string headerName = (string)client.Attribute("header");
            if (headerName != null && (string)header?.Elements().FirstOrDefault(h => h.Name.LocalName == headerName) != (string)client.Attribute("headerValue"))
                return Error(2, "Authentication failed: header " + headerName + " missing or wrong");

            XElement account = data.Elements("account").FirstOrDefault(a => (string)a.Attribute("accountNumber") == value("accountNumber"));
            if (account == null)
                return Error(1, "Account " + value("accountNumber") + " not found");
            if ((string)account.Attribute("accountPassword") != value("accountPassword"))
                return Error(2, "Invalid account password");

            XElement accountElement = new XElement(PointsBank + "account",
                new[] { "accountNumber", "pointBalance", "allowRedeem", "segment", "subSegment" }
                    .Where(f => account.Attribute(f) != null)
                    .Select(f => new XElement(PointsBank + f, (string)account.Attribute(f))));
            switch (operation)
            {
                case "PointBalance":
                    return Success(accountElement);
                case "AccountInfo":
                    return Success(accountElement, new XElement(PointsBank + "participant",
                        ParticipantFields.Where(f => account.Attribute(f) != null)
                            .Select(f => new XElement(PointsBank + f, (string)account.Attribute(f)))));
                case "RedeemPoints":
                case "ReturnPoints":
                    bool redeem = operation == "RedeemPoints";
                    long points = long.Parse(value(redeem ? "pointRedemptionAmount" : "pointReturnAmount"));
                    long balance = (long)account.Attribute("pointBalance");
                    if (long.Parse(value("orderNumber")) == 0)
                        return Error(4, "Order number required");
                    if (decimal.Parse(value("supplementalCashAmount"), CultureInfo.InvariantCulture) < 0)
                        return Error(6, "Supplemental cash amount must not be negative");
                    if (points <= 0)
                        return Error(7, "Point amount must be positive");
                    if (redeem && points > balance)
                        return Error(3, "Insufficient points: balance is " + balance);
                    account.SetAttributeValue("pointBalance", redeem ? balance - points : balance + points);
                    return Success(new XElement(PointsBank + "transactionNumber", runId + "-" + ++lastTransaction));
                default:
                    return Error(99, "Unknown operation " + operation);
            }
        }

        private static XElement Success(params XElement[] content)
        {
            return new XElement("result", new XElement(PointsBank + "error", "false"), new XElement(PointsBank + "errorCode", "0"), content);
        }

        private static XElement Error(int errorCode, string errorMessage)
        {
            return new XElement("result", new XElement(PointsBank + "error", "true"),
                new XElement(PointsBank + "errorCode", errorCode), new XElement(PointsBank + "errorMessage", errorMessage));
        }
    }
}
