using System;
using System.ServiceModel;
using System.ServiceModel.Channels;


namespace DIYPointBankSOAP
{
    [System.CodeDom.Compiler.GeneratedCode("System.ServiceModel", "4.0.0.0")]
    [ServiceContract(Namespace = "https://pointsbank.example/PointsBank", ConfigurationName = "IPointBank")]
    public interface IPointBank
    {

        [ServiceKnownType(typeof(Request))]
        [ServiceKnownType(typeof(Response))]
        [OperationContract(Action = "https://pointsbank.example/PointsBank/PointBank/PointBalance", ReplyAction = "https://pointsbank.example/PointsBank/PointBank/PointBalanceResponse")]
        [XmlSerializerFormat(SupportFaults = true)]
        PointBalanceResponse1 PointBalance(PointBalanceRequest1 request);
        
        [XmlSerializerFormat(SupportFaults = true)]
        [ServiceKnownType(typeof(Request))]
        [ServiceKnownType(typeof(Response))]
        [OperationContract(Action = "https://pointsbank.example/PointsBank/PointBank/AccountInfo", ReplyAction = "https://pointsbank.example/PointsBank/PointBank/AccountInfoResponse")]
        AccountInfoResponse1 AccountInfo(AccountInfoRequest1 request);
        
        [XmlSerializerFormat(SupportFaults = true)]
        [ServiceKnownType(typeof(Request))]
        [ServiceKnownType(typeof(Response))]
        [OperationContract(Action = "https://pointsbank.example/PointsBank/PointBank/RedeemPoints", ReplyAction = "https://pointsbank.example/PointsBank/PointBank/RedeemPointsResponse")]
        RedeemPointsResponse1 RedeemPoints(RedeemPointsRequest1 request);
        
        [XmlSerializerFormat(SupportFaults = true)]
        [ServiceKnownType(typeof(Request))]
        [ServiceKnownType(typeof(Response))]
        [OperationContract(Action = "https://pointsbank.example/PointsBank/PointBank/ReturnPoints", ReplyAction = "https://pointsbank.example/PointsBank/PointBank/ReturnPointsResponse")]
        ReturnPointsResponse1 ReturnPoints(ReturnPointsRequest1 request);
    }
}
