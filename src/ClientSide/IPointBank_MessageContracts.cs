using System.ServiceModel;


namespace DIYPointBankSOAP
{
    [System.Diagnostics.DebuggerStepThrough()]
    [System.CodeDom.Compiler.GeneratedCode("System.ServiceModel", "4.0.0.0")]
    [MessageContract(WrapperName = "PointBalance", WrapperNamespace = "https://pointsbank.example/PointsBank", IsWrapped = true)]
    public partial class PointBalanceRequest1
    {

        [MessageBodyMember(Namespace = "https://pointsbank.example/PointsBank", Order = 0)]
        public PointBalanceRequest request;
    }

    [System.Diagnostics.DebuggerStepThrough()]
    [System.CodeDom.Compiler.GeneratedCode("System.ServiceModel", "4.0.0.0")]
    [MessageContract(WrapperName = "PointBalanceResponse", WrapperNamespace = "https://pointsbank.example/PointsBank", IsWrapped = true)]
    public partial class PointBalanceResponse1
    {

        [MessageBodyMember(Namespace = "https://pointsbank.example/PointsBank", Order = 0)]
        public PointBalanceResponse PointBalanceResult;
    }

    [System.Diagnostics.DebuggerStepThrough()]
    [System.CodeDom.Compiler.GeneratedCode("System.ServiceModel", "4.0.0.0")]
    [MessageContract(WrapperName = "AccountInfo", WrapperNamespace = "https://pointsbank.example/PointsBank", IsWrapped = true)]
    public partial class AccountInfoRequest1
    {

        [MessageBodyMember(Namespace = "https://pointsbank.example/PointsBank", Order = 0)]
        public AccountInfoRequest request;
    }

    [System.Diagnostics.DebuggerStepThrough()]
    [System.CodeDom.Compiler.GeneratedCode("System.ServiceModel", "4.0.0.0")]
    [MessageContract(WrapperName = "AccountInfoResponse", WrapperNamespace = "https://pointsbank.example/PointsBank", IsWrapped = true)]
    public partial class AccountInfoResponse1
    {

        [MessageBodyMember(Namespace = "https://pointsbank.example/PointsBank", Order = 0)]
        public AccountInfoResponse AccountInfoResult;
    }

    [System.Diagnostics.DebuggerStepThrough()]
    [System.CodeDom.Compiler.GeneratedCode("System.ServiceModel", "4.0.0.0")]
    [MessageContract(WrapperName = "RedeemPoints", WrapperNamespace = "https://pointsbank.example/PointsBank", IsWrapped = true)]
    public partial class RedeemPointsRequest1
    {

        [MessageBodyMember(Namespace = "https://pointsbank.example/PointsBank", Order = 0)]
        public RedeemPointsRequest request;
    }

    [System.Diagnostics.DebuggerStepThrough()]
    [System.CodeDom.Compiler.GeneratedCode("System.ServiceModel", "4.0.0.0")]
    [MessageContract(WrapperName = "RedeemPointsResponse", WrapperNamespace = "https://pointsbank.example/PointsBank", IsWrapped = true)]
    public partial class RedeemPointsResponse1
    {

        [MessageBodyMember(Namespace = "https://pointsbank.example/PointsBank", Order = 0)]
        public RedeemPointsResponse RedeemPointsResult;
    }

    [System.Diagnostics.DebuggerStepThrough()]
    [System.CodeDom.Compiler.GeneratedCode("System.ServiceModel", "4.0.0.0")]
    [MessageContract(WrapperName = "ReturnPoints", WrapperNamespace = "https://pointsbank.example/PointsBank", IsWrapped = true)]
    public partial class ReturnPointsRequest1
    {

        [MessageBodyMember(Namespace = "https://pointsbank.example/PointsBank", Order = 0)]
        public ReturnPointsRequest request;
    }

    [System.Diagnostics.DebuggerStepThrough()]
    [System.CodeDom.Compiler.GeneratedCode("System.ServiceModel", "4.0.0.0")]
    [MessageContract(WrapperName = "ReturnPointsResponse", WrapperNamespace = "https://pointsbank.example/PointsBank", IsWrapped = true)]
    public partial class ReturnPointsResponse1
    {

        [MessageBodyMember(Namespace = "https://pointsbank.example/PointsBank", Order = 0)]
        public ReturnPointsResponse ReturnPointsResult;
    }
}
