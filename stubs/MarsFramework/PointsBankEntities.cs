// Stand-in for the MARS host framework: the points-bank operations' inputs and results.
using Obvifen.MMS.Entities.Core;
using Obvifen.MMS.Entities.Participant;

namespace Obvifen.MMS.Entities.PointsBank
{
    #region Inputs

    public class RedeemPointsSearchOptions
    {
        public ParticipantIdentity participantIdentity { get; set; }
        public RedemptionDetails redemptionDetails { get; set; }
    }

    public class RedemptionDetails
    {
        public OrderInformation orderInformation { get; set; }
        public PointsInformation redemptionInformation { get; set; }
    }

    public class OrderInformation
    {
        public string currentOrderId { get; set; }
        public string originalOrderId { get; set; }
        public decimal? orderTotalAmount { get; set; }
    }

    public class PointsInformation
    {
        public long? pointAmount { get; set; }
        public double? supplementalCashAmount { get; set; }
        public string invoiceId { get; set; }
        public string originalTransactionId { get; set; }
    }

    public class CancelPointsSearchOptions
    {
        public ParticipantIdentity participantIdentity { get; set; }
        public CancelDetails cancelDetails { get; set; }
    }

    public class CancelDetails
    {
        public PointsInformation cancelInformation { get; set; }
        public OrderInformation cancelOrderInformation { get; set; }
    }

    public class ReturnPointsSearchOptions
    {
        public ParticipantIdentity participantIdentity { get; set; }
        public ReturnDetails returnDetails { get; set; }
    }

    public class ReturnDetails
    {
        public PointsInformation returnInformation { get; set; }
        public OrderInformation returnOrderInformation { get; set; }
    }

    public class IssuePointsSearchOptions { }

    public class ReversePointsSearchOptions { }

    public class HoldPointsSearchOptions { }

    public class TransactionHistory { }

    public class ServiceStatusCheckSearchOptions { }

    #endregion

    #region Results

    public abstract class PointsBankSearchResult
    {
        public ServiceStatus status { get; set; }
    }

    public class Participant
    {
        public ParticipantIdentity participantIdentity { get; set; }
        public ParticipantPointBalance pointBalance { get; set; }
        public ParticipantConfigurations participantConfigurations { get; set; }
        public IndividualInformation contactInformation { get; set; }
    }

    public class TransactionInformation
    {
        public string transactionReferenceCode { get; set; }
    }

    public class PointBalanceSearchResult : PointsBankSearchResult
    {
        public Participant participant { get; set; }
    }

    public class AccountInfoSearchResult : PointsBankSearchResult
    {
        public Participant participant { get; set; }
    }

    public class RedeemPointsSearchResult : PointsBankSearchResult
    {
        public TransactionInformation transactionInformation { get; set; }
    }

    public class CancelPointsSearchResult : PointsBankSearchResult
    {
        public TransactionInformation transactionInformation { get; set; }
    }

    public class ReturnPointsSearchResult : PointsBankSearchResult
    {
        public TransactionInformation transactionInformation { get; set; }
    }

    public class DemographicsSearchResult : PointsBankSearchResult { }

    public class IssuePointsSearchResult : PointsBankSearchResult { }

    public class ReversePointsSearchResult : PointsBankSearchResult { }

    public class HoldPointsSearchResult : PointsBankSearchResult { }

    public class TransactionSearchResult : PointsBankSearchResult { }

    public class ServiceStausSearchResult : PointsBankSearchResult { }

    #endregion
}
