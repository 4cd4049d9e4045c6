using System.Xml.Serialization;


namespace DIYPointBankSOAP
{
    [System.CodeDom.Compiler.GeneratedCode("System.ServiceModel", "4.0.0.0")]
    [XmlInclude(typeof(PointBalanceRequest))]
    [XmlInclude(typeof(AccountInfoRequest))]
    [XmlInclude(typeof(RedeemPointsRequest))]
    [XmlInclude(typeof(ReturnPointsRequest))]
    [XmlType(Namespace = "https://pointsbank.example/PointsBank")]
    public partial class Request
    {
        public Authenticate authenticate { get; set; }
        public string programId { get; set; }
        public string accountNumber { get; set; }
        public string accountPassword { get; set; }
    }

    [System.CodeDom.Compiler.GeneratedCode("System.ServiceModel", "4.0.0.0")]
    [XmlType(Namespace = "https://pointsbank.example/PointsBank")]
    public partial class Authenticate
    {
        public string userName { get; set; }
        public string password { get; set; }
    }

    [System.CodeDom.Compiler.GeneratedCode("System.ServiceModel", "4.0.0.0")]
    [XmlType(Namespace = "https://pointsbank.example/PointsBank")]
    public partial class PointBalanceRequest : Request
    {
    }

    [System.CodeDom.Compiler.GeneratedCode("System.ServiceModel", "4.0.0.0")]
    [XmlType(Namespace = "https://pointsbank.example/PointsBank")]
    public partial class AccountInfoRequest : Request
    {
    }

    [System.CodeDom.Compiler.GeneratedCode("System.ServiceModel", "4.0.0.0")]
    [XmlType(Namespace = "https://pointsbank.example/PointsBank")]
    public partial class RedeemPointsRequest : Request
    {
        public long orderNumber { get; set; }
        public long orderTotalAmount { get; set; }
        public decimal supplementalCashAmount { get; set; }
        public long pointRedemptionAmount { get; set; }
        public string invoiceNumber { get; set; }
    }

    [System.CodeDom.Compiler.GeneratedCode("System.ServiceModel", "4.0.0.0")]
    [XmlType(Namespace = "https://pointsbank.example/PointsBank")]
    public partial class ReturnPointsRequest : Request
    {
        public long orderNumber { get; set; }
        public long originalOrderNumber { get; set; }
        public string originalTransactionNumber { get; set; }
        public decimal supplementalCashAmount { get; set; }
        public long pointReturnAmount { get; set; }
        public string invoiceNumber { get; set; }
    }

    [System.CodeDom.Compiler.GeneratedCode("System.ServiceModel", "4.0.0.0")]
    [XmlInclude(typeof(PointBalanceResponse))]
    [XmlInclude(typeof(AccountInfoResponse))]
    [XmlInclude(typeof(RedeemPointsResponse))]
    [XmlInclude(typeof(ReturnPointsResponse))]
    [XmlType(Namespace = "https://pointsbank.example/PointsBank")]
    public partial class Response
    {
        public bool error { get; set; }
        public int errorCode { get; set; }
        public string errorMessage { get; set; }
    }

    [System.CodeDom.Compiler.GeneratedCode("System.ServiceModel", "4.0.0.0")]
    [XmlType(Namespace = "https://pointsbank.example/PointsBank")]
    public partial class PointBalanceResponse : Response
    {
        public Account account { get; set; }
    }

    [System.CodeDom.Compiler.GeneratedCode("System.ServiceModel", "4.0.0.0")]
    [XmlType(Namespace = "https://pointsbank.example/PointsBank")]
    public partial class AccountInfoResponse : Response
    {
        public Account account { get; set; }
        public Participant participant { get; set; }
    }

    [System.CodeDom.Compiler.GeneratedCode("System.ServiceModel", "4.0.0.0")]
    [XmlType(Namespace = "https://pointsbank.example/PointsBank")]
    public partial class RedeemPointsResponse : Response
    {
        public string transactionNumber { get; set; }
    }

    [System.CodeDom.Compiler.GeneratedCode("System.ServiceModel", "4.0.0.0")]
    [XmlType(Namespace = "https://pointsbank.example/PointsBank")]
    public partial class ReturnPointsResponse : Response
    {
        public string transactionNumber { get; set; }
    }

    [System.CodeDom.Compiler.GeneratedCode("System.ServiceModel", "4.0.0.0")]
    [XmlType(Namespace = "https://pointsbank.example/PointsBank")]
    public partial class Account
    {
        public string accountNumber { get; set; }
        [XmlElement(IsNullable = true)]
        public long? pointBalance { get; set; }
        public bool allowRedeem { get; set; }
        public string segment { get; set; }
        public string subSegment { get; set; }
    }

    [System.CodeDom.Compiler.GeneratedCode("System.ServiceModel", "4.0.0.0")]
    [XmlType(Namespace = "https://pointsbank.example/PointsBank")]
    public partial class Participant
    {
        public string firstName { get; set; }
        public string middleInitial { get; set; }
        public string lastName { get; set; }
        public string emailAddress { get; set; }
        public string addressLine1 { get; set; }
        public string addressLine2 { get; set; }
        public string city { get; set; }
        public string stateProvince { get; set; }
        public string postalCode { get; set; }
        public string countryCode { get; set; }
        public string dayPhoneNumber { get; set; }
        public string nightPhoneNumber { get; set; }
        public string mobilePhoneNumber { get; set; }
    }
}
