// Stand-in for the MARS host framework: the contracts a host calls on a points-bank provider.
using System;
using MarsFramework.Entities;
using Obvifen.MMS.Entities.PointsBank;

namespace MarsFramework.Interfaces
{
    /// <summary>
    /// What a host calls on any provider besides its operations: Dispose, when it is done with it.
    /// </summary>
    public interface IImpl : IDisposable
    {
    }

    /// <summary>
    /// The operations of a points-bank provider, each on an <see cref="ImplementationDataObject"/>.
    /// </summary>
    public interface IPointsBankImpl
    {
        PointBalanceSearchResult PointBalance(ImplementationDataObject data);
        AccountInfoSearchResult AccountInfo(ImplementationDataObject data);
        DemographicsSearchResult Demographics(ImplementationDataObject data);
        RedeemPointsSearchResult RedeemPoints(ImplementationDataObject data);
        CancelPointsSearchResult CancelPoints(ImplementationDataObject data);
        ReturnPointsSearchResult ReturnPoints(ImplementationDataObject data);
        IssuePointsSearchResult IssuePoints(ImplementationDataObject data);
        ReversePointsSearchResult ReversePoints(ImplementationDataObject data);
        HoldPointsSearchResult HoldPoints(ImplementationDataObject data);
        TransactionSearchResult TransactionHistory(ImplementationDataObject data);
        ServiceStausSearchResult ServiceStatusCheck(ImplementationDataObject data);
    }
}
