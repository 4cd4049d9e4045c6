using System;
using System.ServiceModel;
using System.ServiceModel.Channels;


namespace DIYPointBankSOAP
{
    [System.Diagnostics.DebuggerStepThrough()]
    [System.CodeDom.Compiler.GeneratedCode("System.ServiceModel", "4.0.0.0")]
    public partial class PointBankClient : ClientBase<IPointBank>, IPointBank
    {

        public PointBankClient(Binding binding, EndpointAddress remoteAddress) :
                base(binding, remoteAddress)
        {
        }

        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Advanced)]
        PointBalanceResponse1 IPointBank.PointBalance(PointBalanceRequest1 request)
        {
            return base.Channel.PointBalance(request);
        }

        public PointBalanceResponse PointBalance(PointBalanceRequest request)
        {
            PointBalanceRequest1 inValue = new PointBalanceRequest1();
            inValue.request = request;
            PointBalanceResponse1 retVal = ((IPointBank)(this)).PointBalance(inValue);
            return retVal.PointBalanceResult;
        }

        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Advanced)]
        AccountInfoResponse1 IPointBank.AccountInfo(AccountInfoRequest1 request)
        {
            return base.Channel.AccountInfo(request);
        }

        public AccountInfoResponse AccountInfo(AccountInfoRequest request)
        {
            AccountInfoRequest1 inValue = new AccountInfoRequest1();
            inValue.request = request;
            AccountInfoResponse1 retVal = ((IPointBank)(this)).AccountInfo(inValue);
            return retVal.AccountInfoResult;
        }

        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Advanced)]
        RedeemPointsResponse1 IPointBank.RedeemPoints(RedeemPointsRequest1 request)
        {
            return base.Channel.RedeemPoints(request);
        }

        public RedeemPointsResponse RedeemPoints(RedeemPointsRequest request)
        {
            RedeemPointsRequest1 inValue = new RedeemPointsRequest1();
            inValue.request = request;
            RedeemPointsResponse1 retVal = ((IPointBank)(this)).RedeemPoints(inValue);
            return retVal.RedeemPointsResult;
        }

        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Advanced)]
        ReturnPointsResponse1 IPointBank.ReturnPoints(ReturnPointsRequest1 request)
        {
            return base.Channel.ReturnPoints(request);
        }

        public ReturnPointsResponse ReturnPoints(ReturnPointsRequest request)
        {
            ReturnPointsRequest1 inValue = new ReturnPointsRequest1();
            inValue.request = request;
            ReturnPointsResponse1 retVal = ((IPointBank)(this)).ReturnPoints(inValue);
            return retVal.ReturnPointsResult;
        }
    }
}
