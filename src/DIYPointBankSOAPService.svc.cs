/*
 * Adapts the platform's points-bank interface to a vendor point bank reached over SOAP, with each
 * bank's address, credentials, service ids and header settings read as rows through
 * stored-procedure repositories. Each method taking an ImplementationDataObject casts its
 * MethodData and calls a typed overload, turning any exception that escapes into a PROCESS_FAILURE
 * status. Balance, account info, redeem, cancel and return share one path: store the caller's
 * event, load the bank named in appData and its attribute rows, validate, build a vendor request,
 * call the client under a child provider event, and map the vendor answer or call failure into a
 * ServiceStatus. Statuses come from pipe-separated ErrorFields strings parsed by PopulateStatus,
 * and the remaining operations answer NOT_IMPLEMENTED without calling out. The marsEvent and
 * providerEvent fields are per-instance state that every call overwrites, so each typed overload
 * sets marsEvent before anything logs or opens a provider event.
 */
using System;
using System.Linq;
using System.Configuration;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Security.Cryptography.X509Certificates;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Serialization;
using System.Xml.XPath;
using Obvifen.MMS.Entities.Performance;
using Obvifen.MMS.Entities.Performance.Interfaces;
using Obvifen.MMS.Entities.Core;
using Obvifen.MMS.Entities.Participant;
using Obvifen.MMS.Entities.PointsBank;
using MarsFramework;
using MarsFramework.Helpers;
using MarsFramework.Entities;
using MarsFramework.Interfaces;
using MarsFramework.Cryptography;
using DIYPointBankSOAP.DataAccess;
using DIYPointBankSOAP.Entity;
using System.ServiceModel;
using System.ServiceModel.Channels;

namespace DIYPointBankSOAP
{
    /// <summary>
    /// DIY Vendor Point Bank
    /// </summary>
    [Serializable]
    public class DIYPointBankSOAPService : MarshalByRefObject, IPointsBankImpl, IImpl
    {
        #region Global Events
        /// <summary>
        /// Main Event to which the provider Events would be the subordinate
        /// </summary>
        private IEvent marsEvent;

        /// <summary>
        /// Event which is used for making external call
        /// </summary>
        private IEvent providerEvent;
        #endregion

        /// <summary>
        /// Set by Dispose(bool) and read only there, to make a second Dispose call do nothing.
        /// </summary>
        private bool disposed;

        /// <summary>
        /// DIYPointBankAccess repository to manage all related operations
        /// </summary>
        public IDataAccess<DIYPointBank> DIYPointBankAccessRepository { get; set; }

        /// <summary>
        /// DIYPointBankAttributesAccess repository to manage all related operations
        /// </summary>
        public IDataAccess<DIYPointBankAttributes> DIYPointBankAttributesAccessRepository { get; set; }

        /// <summary>
        /// Gets the point balance for a participant.
        /// </summary>
        /// <param name="data">The IMarsData </param>
        /// <returns>PointBalanceSearchResult</returns>
        public PointBalanceSearchResult PointBalance(ImplementationDataObject data)
        {
            // Starts null; the only assignment below is the typed overload's return value, so an
            // exception leaves it null and the catch block builds the error result from scratch.
            PointBalanceSearchResult oPointBalanceSearchResult = null;
            // The typed overloads rethrow every exception they do not turn into a status (database
            // lookup, request building, status parsing), so they all arrive here. The as-cast
            // turns a MethodData of the wrong type into null, which the balance validator then
            // reports as PARTICIPANT_ERROR instead of throwing; a null data argument throws here
            // and is caught below.
            try
            {
                //Call internal method
                oPointBalanceSearchResult = PointBalance(data.MethodData as ParticipantIdentity, data.appData, data.iEvent);
            }
            catch (Exception ex)
            {
                #region Log error and return default response message
                // Still null at this point because the exception stopped the assignment, so a
                // fresh result is created to carry the error.
                if (oPointBalanceSearchResult == null)
                    oPointBalanceSearchResult = new PointBalanceSearchResult();
                // These three entries are substituted into the PROCESS_FAILURE detail template by
                // PopulateStatus, which replaces each key's text with its value and then strips
                // braces.
                Dictionary<String, String> pErrorFields = new Dictionary<String, String>();
                pErrorFields.Add("ExternalServiceCallName", "DIYPointBankSOAP");
                // Only the numeric first segment of the PROCESS_FAILURE string is used here,
                // turned back into text, so the detail message can quote the code.
                pErrorFields.Add("ErrorCode", GetStatusCodeFromErrorMessage(ErrorFields.PROCESS_FAILURE).ToString());
                pErrorFields.Add("ErrorDescription", "ProcessingError");
                // With true, PopulateStatus fills DetailedMessage from the template; the returned
                // result carries this status and no balance data.
                oPointBalanceSearchResult.status = PopulateStatus(ErrorFields.PROCESS_FAILURE, pErrorFields, true);
                // Logged against marsEvent, which holds whatever event the typed overload last
                // stored; if the failure came before that assignment, such as a null data
                // argument, it still refers to an earlier call's event or is null.
                EventServiceHelper.MakeLogEntry("ProcessingError", marsEvent, ex, AppDomain.CurrentDomain.FriendlyName, Obvifen.MMS.Entities.Performance.Severity.ERROR);
                #endregion
            }
            // The caller gets either the typed overload's result or the error-carrying object
            // built in the catch block.
            return oPointBalanceSearchResult;
        }

        /// <summary>
        /// Gets the account information for a participant.
        /// </summary>
        /// <param name="data">The IMarsData.</param>
        /// <returns>AccountInfoSearchResult</returns>
        public AccountInfoSearchResult AccountInfo(ImplementationDataObject data)
        {
            // Same wrapper shape as PointBalance: null until the typed overload returns, so a
            // thrown exception leaves it null.
            AccountInfoSearchResult oAccountInfoSearchResult = null;
            // MethodData of any type other than ParticipantIdentity becomes null and is rejected
            // by the account-info validator with PARTICIPANT_ERROR.
            try
            {
                //Call internal method
                oAccountInfoSearchResult = AccountInfo(data.MethodData as ParticipantIdentity, data.appData, data.iEvent);
            }
            catch (Exception ex)
            {
                #region Log error and return default response message
                // Reached only after an exception, when the result is still null.
                if (oAccountInfoSearchResult == null)
                    oAccountInfoSearchResult = new AccountInfoSearchResult();
                // Detail values substituted into the PROCESS_FAILURE template; ErrorCode repeats
                // the numeric prefix of that constant.
                Dictionary<String, String> pErrorFields = new Dictionary<String, String>();
                pErrorFields.Add("ExternalServiceCallName", "DIYPointBankSOAP");
                pErrorFields.Add("ErrorCode", GetStatusCodeFromErrorMessage(ErrorFields.PROCESS_FAILURE).ToString());
                pErrorFields.Add("ErrorDescription", "ProcessingError");
                // A result carrying only this failure status and no participant data.
                oAccountInfoSearchResult.status = PopulateStatus(ErrorFields.PROCESS_FAILURE, pErrorFields, true);
                // The exception itself goes to the log; the caller sees only the generic status.
                EventServiceHelper.MakeLogEntry("ProcessingError", marsEvent, ex, AppDomain.CurrentDomain.FriendlyName, Obvifen.MMS.Entities.Performance.Severity.ERROR);
                #endregion
            }
            // Returned whether it came from the typed overload or from the catch block.
            return oAccountInfoSearchResult;
        }

        /// <summary>
        /// Gets the demographics for participant.
        /// </summary>
        /// <param name="data">The IMarsData.</param>
        /// <returns>DemographicsSearchResult</returns>
        public DemographicsSearchResult Demographics(ImplementationDataObject data)
        {
            // Null until the typed overload returns; the demographics overload never calls the
            // vendor.
            DemographicsSearchResult oDemographicsSearchResult = null;
            // Demographics only builds a NOT_IMPLEMENTED status, so this catch is reached only by
            // a null data argument or by a failure while parsing the status or logging.
            try
            {
                //Call internal method
                oDemographicsSearchResult = Demographics(data.MethodData as ParticipantIdentity, data.appData, data.iEvent);
            }
            catch (Exception ex)
            {
                #region Log error and return default response message
                // Reached only after an exception, when the result is still null.
                if (oDemographicsSearchResult == null)
                    oDemographicsSearchResult = new DemographicsSearchResult();
                // Same three detail fields as the other wrappers, so every failure logged by this
                // class names DIYPointBankSOAP the same way.
                Dictionary<String, String> pErrorFields = new Dictionary<String, String>();
                pErrorFields.Add("ExternalServiceCallName", "DIYPointBankSOAP");
                pErrorFields.Add("ErrorCode", GetStatusCodeFromErrorMessage(ErrorFields.PROCESS_FAILURE).ToString());
                pErrorFields.Add("ErrorDescription", "ProcessingError");
                // The PROCESS_FAILURE status replaces the NOT_IMPLEMENTED status that the overload
                // would otherwise have returned.
                oDemographicsSearchResult.status = PopulateStatus(ErrorFields.PROCESS_FAILURE, pErrorFields, true);
                EventServiceHelper.MakeLogEntry("ProcessingError", marsEvent, ex, AppDomain.CurrentDomain.FriendlyName, Obvifen.MMS.Entities.Performance.Severity.ERROR);
                #endregion
            }
            // Either the overload's NOT_IMPLEMENTED result or the PROCESS_FAILURE result built
            // above.
            return oDemographicsSearchResult;
        }

        /// <summary>
        /// Redeems the points.
        /// </summary>
        /// <param name="data">The IMarsData.</param>
        /// <returns>RedeemPointsSearchResult</returns>
        public RedeemPointsSearchResult RedeemPoints(ImplementationDataObject data)
        {
            // Null until the redeem overload returns.
            RedeemPointsSearchResult oRedeemPointsSearchResult = null;
            // A MethodData that is not RedeemPointsSearchOptions becomes null; the redeem
            // validator accepts null, so such a call still reaches the vendor with only the
            // authentication block and program id filled in.
            try
            {
                //Call internal method
                oRedeemPointsSearchResult = RedeemPoints(data.MethodData as RedeemPointsSearchOptions, data.appData, data.iEvent);
            }
            catch (Exception ex)
            {
                #region Log error and return default response message
                // Reached only after an exception, when the result is still null.
                if (oRedeemPointsSearchResult == null)
                    oRedeemPointsSearchResult = new RedeemPointsSearchResult();
                // Detail fields for the PROCESS_FAILURE template, matching the other wrappers.
                Dictionary<String, String> pErrorFields = new Dictionary<String, String>();
                pErrorFields.Add("ExternalServiceCallName", "DIYPointBankSOAP");
                pErrorFields.Add("ErrorCode", GetStatusCodeFromErrorMessage(ErrorFields.PROCESS_FAILURE).ToString());
                pErrorFields.Add("ErrorDescription", "ProcessingError");
                // No transaction information is set, so the caller gets no reference code on this
                // path.
                oRedeemPointsSearchResult.status = PopulateStatus(ErrorFields.PROCESS_FAILURE, pErrorFields, true);
                // Logged with the exception, at ERROR severity, against the stored parent event.
                EventServiceHelper.MakeLogEntry("ProcessingError", marsEvent, ex, AppDomain.CurrentDomain.FriendlyName, Obvifen.MMS.Entities.Performance.Severity.ERROR);
                #endregion
            }
            // Either the redeem overload's result or the failure result.
            return oRedeemPointsSearchResult;
        }

        /// <summary>
        /// Cancels the points.
        /// </summary>
        /// <param name="data">The IMarsData.</param>
        /// <returns>CancelPointsSearchResult</returns>
        public CancelPointsSearchResult CancelPoints(ImplementationDataObject data)
        {
            // Null until the cancel overload returns.
            CancelPointsSearchResult oCancelPointsSearchResult = null;
            // A MethodData of the wrong type becomes null; the cancel validator accepts null and
            // the builder then sends only authentication and program id, so the vendor decides how
            // to answer.
            try
            {
                //Call internal method
                oCancelPointsSearchResult = CancelPoints(data.MethodData as CancelPointsSearchOptions, data.appData, data.iEvent);
            }
            catch (Exception ex)
            {
                #region Log error and return default response message
                // Reached only after an exception, when the result is still null.
                if (oCancelPointsSearchResult == null)
                    oCancelPointsSearchResult = new CancelPointsSearchResult();
                // Detail fields for the PROCESS_FAILURE template.
                Dictionary<String, String> pErrorFields = new Dictionary<String, String>();
                pErrorFields.Add("ExternalServiceCallName", "DIYPointBankSOAP");
                pErrorFields.Add("ErrorCode", GetStatusCodeFromErrorMessage(ErrorFields.PROCESS_FAILURE).ToString());
                pErrorFields.Add("ErrorDescription", "ProcessingError");
                // Status only; transactionInformation stays unset.
                oCancelPointsSearchResult.status = PopulateStatus(ErrorFields.PROCESS_FAILURE, pErrorFields, true);
                EventServiceHelper.MakeLogEntry("ProcessingError", marsEvent, ex, AppDomain.CurrentDomain.FriendlyName, Obvifen.MMS.Entities.Performance.Severity.ERROR);
                #endregion
            }
            // Either the cancel overload's result or the failure result.
            return oCancelPointsSearchResult;
        }

        /// <summary>
        /// Returns the points.
        /// </summary>
        /// <param name="data">The IMarsData.</param>
        /// <returns>ReturnPointsSearchResult</returns>
        public ReturnPointsSearchResult ReturnPoints(ImplementationDataObject data)
        {
            // Null until the return overload returns.
            ReturnPointsSearchResult oReturnPointsSearchResult = null;
            // As with cancel, a null or mistyped MethodData passes validation and yields a request
            // without account, amount or order fields.
            try
            {
                //Call internal method
                oReturnPointsSearchResult = ReturnPoints(data.MethodData as ReturnPointsSearchOptions, data.appData, data.iEvent);
            }
            catch (Exception ex)
            {
                #region Log error and return default response message
                // Reached only after an exception, when the result is still null.
                if (oReturnPointsSearchResult == null)
                    oReturnPointsSearchResult = new ReturnPointsSearchResult();
                // Detail fields for the PROCESS_FAILURE template.
                Dictionary<String, String> pErrorFields = new Dictionary<String, String>();
                pErrorFields.Add("ExternalServiceCallName", "DIYPointBankSOAP");
                pErrorFields.Add("ErrorCode", GetStatusCodeFromErrorMessage(ErrorFields.PROCESS_FAILURE).ToString());
                pErrorFields.Add("ErrorDescription", "ProcessingError");
                // Status only; transactionInformation stays unset.
                oReturnPointsSearchResult.status = PopulateStatus(ErrorFields.PROCESS_FAILURE, pErrorFields, true);
                EventServiceHelper.MakeLogEntry("ProcessingError", marsEvent, ex, AppDomain.CurrentDomain.FriendlyName, Obvifen.MMS.Entities.Performance.Severity.ERROR);
                #endregion
            }
            // Either the return overload's result or the failure result.
            return oReturnPointsSearchResult;
        }

        /// <summary>
        /// Issues the points.
        /// </summary>
        /// <param name="data">The IMarsData.</param>
        /// <returns>IssuePointsSearchResult</returns>
        public IssuePointsSearchResult IssuePoints(ImplementationDataObject data)
        {
            // Null until the issue overload returns; that overload only reports NOT_IMPLEMENTED.
            IssuePointsSearchResult oIssuePointsSearchResult = null;
            // The options are cast but never read by the overload, so their type does not change
            // the outcome.
            try
            {
                //Call internal method
                oIssuePointsSearchResult = IssuePoints(data.MethodData as IssuePointsSearchOptions, data.appData, data.iEvent);
            }
            catch (Exception ex)
            {
                #region Log error and return default response message
                // Reached only after an exception, when the result is still null.
                if (oIssuePointsSearchResult == null)
                    oIssuePointsSearchResult = new IssuePointsSearchResult();
                // Detail fields for the PROCESS_FAILURE template.
                Dictionary<String, String> pErrorFields = new Dictionary<String, String>();
                pErrorFields.Add("ExternalServiceCallName", "DIYPointBankSOAP");
                pErrorFields.Add("ErrorCode", GetStatusCodeFromErrorMessage(ErrorFields.PROCESS_FAILURE).ToString());
                pErrorFields.Add("ErrorDescription", "ProcessingError");
                // PROCESS_FAILURE takes the place of the NOT_IMPLEMENTED status on this path.
                oIssuePointsSearchResult.status = PopulateStatus(ErrorFields.PROCESS_FAILURE, pErrorFields, true);
                EventServiceHelper.MakeLogEntry("ProcessingError", marsEvent, ex, AppDomain.CurrentDomain.FriendlyName, Obvifen.MMS.Entities.Performance.Severity.ERROR);
                #endregion
            }
            // Either the NOT_IMPLEMENTED result or the failure result.
            return oIssuePointsSearchResult;
        }

        /// <summary>
        /// Reverses the points.
        /// </summary>
        /// <param name="data">The IMarsData.</param>
        /// <returns>ReversePointsSearchResult</returns>
        public ReversePointsSearchResult ReversePoints(ImplementationDataObject data)
        {
            // Null until the reverse overload returns; that overload only reports NOT_IMPLEMENTED.
            ReversePointsSearchResult oReversePointsSearchResult = null;
            // The cast options are ignored by the overload; only data.iEvent and the status tables
            // matter.
            try
            {
                //Call internal method
                oReversePointsSearchResult = ReversePoints(data.MethodData as ReversePointsSearchOptions, data.appData, data.iEvent);
            }
            catch (Exception ex)
            {
                #region Log error and return default response message
                // Reached only after an exception, when the result is still null.
                if (oReversePointsSearchResult == null)
                    oReversePointsSearchResult = new ReversePointsSearchResult();
                // Detail fields for the PROCESS_FAILURE template.
                Dictionary<String, String> pErrorFields = new Dictionary<String, String>();
                pErrorFields.Add("ExternalServiceCallName", "DIYPointBankSOAP");
                pErrorFields.Add("ErrorCode", GetStatusCodeFromErrorMessage(ErrorFields.PROCESS_FAILURE).ToString());
                pErrorFields.Add("ErrorDescription", "ProcessingError");
                // PROCESS_FAILURE takes the place of NOT_IMPLEMENTED here.
                oReversePointsSearchResult.status = PopulateStatus(ErrorFields.PROCESS_FAILURE, pErrorFields, true);
                EventServiceHelper.MakeLogEntry("ProcessingError", marsEvent, ex, AppDomain.CurrentDomain.FriendlyName, Obvifen.MMS.Entities.Performance.Severity.ERROR);
                #endregion
            }
            // Either the NOT_IMPLEMENTED result or the failure result.
            return oReversePointsSearchResult;
        }

        /// <summary>
        /// Holds the points.
        /// </summary>
        /// <param name="data">The IMarsData.</param>
        /// <returns>HoldPointsSearchResult</returns>
        public HoldPointsSearchResult HoldPoints(ImplementationDataObject data)
        {
            // Null until the hold overload returns; that overload only reports NOT_IMPLEMENTED.
            HoldPointsSearchResult oHoldPointsSearchResult = null;
            // The cast options are not read by the overload.
            try
            {
                //Call internal method
                oHoldPointsSearchResult = HoldPoints(data.MethodData as HoldPointsSearchOptions, data.appData, data.iEvent);
            }
            catch (Exception ex)
            {
                #region Log error and return default response message
                // Reached only after an exception, when the result is still null.
                if (oHoldPointsSearchResult == null)
                    oHoldPointsSearchResult = new HoldPointsSearchResult();
                // Detail fields for the PROCESS_FAILURE template.
                Dictionary<String, String> pErrorFields = new Dictionary<String, String>();
                pErrorFields.Add("ExternalServiceCallName", "DIYPointBankSOAP");
                pErrorFields.Add("ErrorCode", GetStatusCodeFromErrorMessage(ErrorFields.PROCESS_FAILURE).ToString());
                pErrorFields.Add("ErrorDescription", "ProcessingError");
                // PROCESS_FAILURE takes the place of NOT_IMPLEMENTED here.
                oHoldPointsSearchResult.status = PopulateStatus(ErrorFields.PROCESS_FAILURE, pErrorFields, true);
                EventServiceHelper.MakeLogEntry("ProcessingError", marsEvent, ex, AppDomain.CurrentDomain.FriendlyName, Obvifen.MMS.Entities.Performance.Severity.ERROR);
                #endregion
            }
            // Either the NOT_IMPLEMENTED result or the failure result.
            return oHoldPointsSearchResult;
        }

        /// <summary>
        /// Gets the transaction history.
        /// </summary>
        /// <param name="data">The IMarsData.</param>
        /// <returns>TransactionSearchResult</returns>
        public TransactionSearchResult TransactionHistory(ImplementationDataObject data)
        {
            // Null until the transaction history overload returns; that overload only reports
            // NOT_IMPLEMENTED.
            TransactionSearchResult oTransactionSearchResult = null;
            // The type is written out in full because the method TransactionHistory has the same
            // simple name as the PointsBank type.
            try
            {
                //Call internal method
                oTransactionSearchResult = TransactionHistory(data.MethodData as Obvifen.MMS.Entities.PointsBank.TransactionHistory, data.appData, data.iEvent);
            }
            catch (Exception ex)
            {
                #region Log error and return default response message
                // Reached only after an exception, when the result is still null.
                if (oTransactionSearchResult == null)
                    oTransactionSearchResult = new TransactionSearchResult();
                // Detail fields for the PROCESS_FAILURE template.
                Dictionary<String, String> pErrorFields = new Dictionary<String, String>();
                pErrorFields.Add("ExternalServiceCallName", "DIYPointBankSOAP");
                pErrorFields.Add("ErrorCode", GetStatusCodeFromErrorMessage(ErrorFields.PROCESS_FAILURE).ToString());
                pErrorFields.Add("ErrorDescription", "ProcessingError");
                // PROCESS_FAILURE takes the place of NOT_IMPLEMENTED here.
                oTransactionSearchResult.status = PopulateStatus(ErrorFields.PROCESS_FAILURE, pErrorFields, true);
                EventServiceHelper.MakeLogEntry("ProcessingError", marsEvent, ex, AppDomain.CurrentDomain.FriendlyName, Obvifen.MMS.Entities.Performance.Severity.ERROR);
                #endregion
            }
            // Either the NOT_IMPLEMENTED result or the failure result.
            return oTransactionSearchResult;
        }

        /// <summary>
        /// Checks the service status.
        /// </summary>
        /// <param name="data">The IMarsData.</param>
        /// <returns>ServiceStausSearchResult</returns>
        public ServiceStausSearchResult ServiceStatusCheck(ImplementationDataObject data)
        {
            // Null until the status-check overload returns; that overload only reports
            // NOT_IMPLEMENTED and never contacts the vendor.
            ServiceStausSearchResult oServiceStausSearchResult = null;
            // Because no vendor call is made, a caller cannot use this check to learn whether the
            // point bank is reachable.
            try
            {
                //Call internal method
                oServiceStausSearchResult = ServiceStatusCheck(data.MethodData as ServiceStatusCheckSearchOptions, data.appData, data.iEvent);
            }
            catch (Exception ex)
            {
                #region Log error and return default response message
                // Reached only after an exception, when the result is still null.
                if (oServiceStausSearchResult == null)
                    oServiceStausSearchResult = new ServiceStausSearchResult();
                // Detail fields for the PROCESS_FAILURE template.
                Dictionary<String, String> pErrorFields = new Dictionary<String, String>();
                pErrorFields.Add("ExternalServiceCallName", "DIYPointBankSOAP");
                pErrorFields.Add("ErrorCode", GetStatusCodeFromErrorMessage(ErrorFields.PROCESS_FAILURE).ToString());
                pErrorFields.Add("ErrorDescription", "ProcessingError");
                // PROCESS_FAILURE takes the place of NOT_IMPLEMENTED here.
                oServiceStausSearchResult.status = PopulateStatus(ErrorFields.PROCESS_FAILURE, pErrorFields, true);
                EventServiceHelper.MakeLogEntry("ProcessingError", marsEvent, ex, AppDomain.CurrentDomain.FriendlyName, Obvifen.MMS.Entities.Performance.Severity.ERROR);
                #endregion
            }
            // Either the NOT_IMPLEMENTED result or the failure result.
            return oServiceStausSearchResult;
        }

        /// <summary>
        /// Gets the point balance for a participant.
        /// </summary>
        /// <param name="participantIdentity">Participant identity container.</param>
        /// <param name="appData">The application data.</param>
        /// <param name="iEvent">The event . </param>
        /// <returns>PointBalanceSearchResult</returns>
        public PointBalanceSearchResult PointBalance(ParticipantIdentity participantIdentity, ApplicationData appData, IEvent iEvent)
        {
            // Stays null until one of the early-failure branches or the main flow assigns it.
            PointBalanceSearchResult oPointBalanceSearchResult = null;
            try
            {
                // Stored first, because the validator, InitializeProviderEvent and every log entry
                // read marsEvent rather than the iEvent parameter.
                marsEvent = iEvent;

                #region Get Point Balance & Attributes Details from DB

                //Get pointBankName from appdata
                string pointBankName = appData.GetAttributeValueByCd("DIYPointBankName");

                //Get the point bank details from DB based on the pointBankName from appdata
                DIYPointBank oDIYPointBank = new DIYPointBank();
                // Looks the bank up by the DIYPointBankName attribute of appData; a name with no
                // matching row yields null, and a database failure is rethrown to the wrapper.
                oDIYPointBank = GetDIYPointBankDetailsByPointBankName(pointBankName);

                // With no bank row there is nothing to build a client from, so the method returns
                // PROCESS_FAILURE before validating the request or contacting anyone.
                if (oDIYPointBank == null)
                {
                    // Always null here, since the result is first assigned only after both
                    // lookups.
                    if (oPointBalanceSearchResult == null)
                        oPointBalanceSearchResult = new PointBalanceSearchResult();
                    // Same PROCESS_FAILURE detail fields the wrappers use, so callers cannot tell
                    // a missing bank from a thrown exception by status alone; the log text tells
                    // them apart.
                    Dictionary<String, String> pErrorFields = new Dictionary<String, String>();
                    pErrorFields.Add("ExternalServiceCallName", "DIYPointBankSOAP");
                    pErrorFields.Add("ErrorCode", GetStatusCodeFromErrorMessage(ErrorFields.PROCESS_FAILURE).ToString());
                    pErrorFields.Add("ErrorDescription", "ProcessingError");
                    oPointBalanceSearchResult.status = PopulateStatus(ErrorFields.PROCESS_FAILURE, pErrorFields, true);
                    // This MakeLogEntry overload takes a text message instead of an exception
                    // object.
                    EventServiceHelper.MakeLogEntry("ProcessingError", marsEvent, AppDomain.CurrentDomain.FriendlyName, "DIYPointBank is null", Obvifen.MMS.Entities.Performance.Severity.ERROR);
                    return oPointBalanceSearchResult;
                }

                //Get the point bank attribute details based on Point Bank Id
                List<DIYPointBankAttributes> oDIYPointBankAttributes = new List<DIYPointBankAttributes>();
                // The attribute rows carry every per-bank setting looked up later by name:
                // credentials, service ids, the header flag and headers, the certificate subject
                // and the secure-HTTP switch.
                oDIYPointBankAttributes = GetDIYPointBankAttributesByPointBankID(oDIYPointBank.DIYPointBankId);

                // An empty list is treated like a missing one, since every later lookup would
                // otherwise return empty strings and fail further on.
                if (oDIYPointBankAttributes == null || oDIYPointBankAttributes.Count <= 0)
                {
                    if (oPointBalanceSearchResult == null)
                        oPointBalanceSearchResult = new PointBalanceSearchResult();
                    Dictionary<String, String> pErrorFields = new Dictionary<String, String>();
                    pErrorFields.Add("ExternalServiceCallName", "DIYPointBankSOAP");
                    pErrorFields.Add("ErrorCode", GetStatusCodeFromErrorMessage(ErrorFields.PROCESS_FAILURE).ToString());
                    pErrorFields.Add("ErrorDescription", "ProcessingError");
                    oPointBalanceSearchResult.status = PopulateStatus(ErrorFields.PROCESS_FAILURE, pErrorFields, true);
                    // The log text says null even when the list is only empty.
                    EventServiceHelper.MakeLogEntry("ProcessingError", marsEvent, AppDomain.CurrentDomain.FriendlyName, "DIYPointBankAttributes is null", Obvifen.MMS.Entities.Performance.Severity.ERROR);
                    return oPointBalanceSearchResult;
                }


                #endregion

                // Created only once both lookups succeed; it survives only on the
                // validation-failure path, because the success path replaces it with the processed
                // result.
                oPointBalanceSearchResult = InitializePointBalanceResponse();

                #region Validate PointBalance Request

                // Checks only that an account identifier is present; nothing about the password or
                // appData is validated.
                ServiceStatus oServiceStatus = ValidatePointBalanceRequest(participantIdentity);

                #endregion

                // Codes are compared as numbers parsed from the first pipe segment, so any status
                // built from ErrorFields.SUCCESS matches and every other status goes to the else
                // branch.
                if (oServiceStatus.StatusCode == GetStatusCodeFromErrorMessage(ErrorFields.SUCCESS))
                {
                    // Credentials, program id and account data are copied into the vendor request
                    // before any network work begins.
                    PointBalanceRequest oPointBankPointBalanceRequest = BuildPointBalanceRequest(participantIdentity, appData, oDIYPointBankAttributes);

                    #region Process PointBalance Service Response

                    // The vendor call happens inside; transport failures come back as a status
                    // rather than as an exception.
                    oPointBalanceSearchResult = ProcessPointBalanceResponse(oPointBankPointBalanceRequest, appData, iEvent, oDIYPointBank, oDIYPointBankAttributes);

                    #endregion
                }
                else
                {
                    // Carries PARTICIPANT_ERROR from the validator to the caller without a vendor
                    // call.
                    oPointBalanceSearchResult.status = oServiceStatus;
                }
            }
            catch
            {
                // A bare throw keeps the original stack trace for the wrapper's log entry.
                throw;
            }
            // On the success path this is the object built by ProcessPointBalanceResponse, not the
            // one created above.
            return oPointBalanceSearchResult;
        }

        /// <summary>
        /// Initializes the response for PointBalance service.
        /// </summary>
        /// <returns>PointBalanceSearchResult</returns>
        private PointBalanceSearchResult InitializePointBalanceResponse()
        {
            PointBalanceSearchResult oPointBalanceSearchResult = null;
            try
            {
                // A bare result with no status or participant; every caller path sets status on it
                // or replaces it.
                oPointBalanceSearchResult = new PointBalanceSearchResult();
                //Initialize PointBalanceResult 
            }
            catch
            {
                throw;
            }
            return oPointBalanceSearchResult;
        }

        /// <summary>
        /// Validates the request for PointBalance service.
        /// </summary>
        /// <param name="participantIdentity">Participant identity container.</param>
        /// <returns>ServiceStatus</returns>
        private ServiceStatus ValidatePointBalanceRequest(ParticipantIdentity participantIdentity)
        {
            ServiceStatus oServiceStatus = null;
            try
            {
                // IsNullOrWhiteSpace rejects null, empty and blank identifiers alike, so an
                // identifier of three spaces fails; the account password is not checked.
                if (participantIdentity == null || string.IsNullOrWhiteSpace(participantIdentity.accountIdentifier))
                {
                    // An empty dictionary gives PopulateStatus nothing to substitute, so the
                    // template text is copied to DetailedMessage as written, braces included.
                    oServiceStatus = PopulateStatus(ErrorFields.PARTICIPANT_ERROR, new Dictionary<String, String>(), true);
                    // Logged against marsEvent, which the caller has just set.
                    EventServiceHelper.MakeLogEntry("PointBalance - Missing AccountIdentifier(s)", marsEvent, AppDomain.CurrentDomain.FriendlyName, "Missing AccountIdentifier(s)", Obvifen.MMS.Entities.Performance.Severity.ERROR);
                }
                else
                {
                    // Null parameters also skip substitution, so the SUCCESS template text is used
                    // unchanged.
                    oServiceStatus = PopulateStatus(ErrorFields.SUCCESS, null, true);

                }
            }
            catch
            {
                throw;
            }
            return oServiceStatus;
        }

        /// <summary>
        /// Builds the request for PointBalance service.
        /// </summary>
        /// <param name="participantIdentity">Participant identity container.</param>
        /// <param name="appData">The application data.</param>
        /// <param name="dIYPointBankAttributes">The DIY point bank attributes.</param>
        /// <returns>PointBalanceRequest</returns>
        private PointBalanceRequest BuildPointBalanceRequest(ParticipantIdentity participantIdentity, ApplicationData appData, List<DIYPointBankAttributes> dIYPointBankAttributes)
        {
            PointBalanceRequest oPointBankPointBalanceRequest = null;
            try
            {
                // Fields the mapping below does not reach keep the request type's defaults.
                oPointBankPointBalanceRequest = new PointBalanceRequest();

                #region Initialize Common Authentication Request

                // Both credential attributes must be non-empty for an authenticate block to be
                // sent; if either is missing the request goes without one and the vendor decides.
                string vendorUserName = GetPointBankAttributeValueByCd("RequestBody_UserName", dIYPointBankAttributes);
                // The stored password is Base64 text of AES ciphertext and is decrypted only
                // inside the branch below, just before it goes into the request.
                string vendorPassword = GetPointBankAttributeValueByCd("RequestBody_Password", dIYPointBankAttributes);

                if (!String.IsNullOrEmpty(vendorUserName) && !String.IsNullOrEmpty(vendorPassword))
                {
                    // Created only when both credentials exist, so a bank configured without them
                    // sends a null authenticate.
                    oPointBankPointBalanceRequest.authenticate = new Authenticate();
                    // Looks the user name up again instead of reusing vendorUserName; both lookups
                    // return the first matching row, so the value is the same.
                    oPointBankPointBalanceRequest.authenticate.userName = GetPointBankAttributeValueByCd("RequestBody_UserName", dIYPointBankAttributes);
                    // A password attribute that is not valid Base64 makes Convert.FromBase64String
                    // throw FormatException, which propagates to the wrapper and becomes
                    // PROCESS_FAILURE.
                    oPointBankPointBalanceRequest.authenticate.password = AESEncryptionDecryption.DecryptStringFromBytes_Aes(Convert.FromBase64String(vendorPassword));
                }

                #endregion

                #region Map point balance request data
                //Populate program id
                oPointBankPointBalanceRequest.programId = appData.GetAttributeValueByCd("ProgramId");

                // The validator has already rejected a null identity, so this branch normally
                // runs.
                if (participantIdentity != null)
                {
                    //Populate account number
                    oPointBankPointBalanceRequest.accountNumber = participantIdentity.accountIdentifier;
                    // Copied as received; whether it shows up in the request log depends on the
                    // SensitiveInfo masking rules.
                    oPointBankPointBalanceRequest.accountPassword = participantIdentity.accountPassword;
                }
                #endregion
            }
            catch (Exception)
            {
                // Rethrown so decryption or lookup failures reach the wrapper.
                throw;
            }
            return oPointBankPointBalanceRequest;
        }

        /// <summary>
        /// Processes the response from PointBalance service.
        /// </summary>
        /// <param name="pointBankPointBalanceRequest">PointBalance request object from the vendor.</param>
        /// <param name="appData">The application data.</param>
        /// <param name="iEvent">Current event object.</param>
        /// <param name="dIYPointBank">The DIY point bank object.</param>
        /// <param name="dIYPointBankAttributes">The DIY point bank attributes.</param>
        /// <returns>PointBalanceSearchResult</returns>
        private PointBalanceSearchResult ProcessPointBalanceResponse(PointBalanceRequest pointBankPointBalanceRequest, ApplicationData appData,
                                                                          IEvent iEvent, DIYPointBank dIYPointBank, List<DIYPointBankAttributes> dIYPointBankAttributes)
        {
            // Set through the out parameter of the invoke method, which assigns it on every path
            // that returns.
            ServiceStatus oServiceStatus = null;
            PointBalanceResponse oPointBankPointBalanceResponse = null;
            PointBalanceSearchResult oPointBalanceSearchResult = null;

            try
            {
                #region Invoke vendor PointBalance service & Get response

                // The vendor call and all its error handling live inside; this method only maps
                // the outcome.
                oPointBankPointBalanceResponse = InvokePointBankForPointBalance(pointBankPointBalanceRequest, dIYPointBank, dIYPointBankAttributes, out oServiceStatus);

                #endregion

                // A fresh result; the one created by PointBalance is discarded on this path.
                oPointBalanceSearchResult = new PointBalanceSearchResult();
                // Three outcomes follow: the call failed (TIMEOUT or SUBSYTEM_EXCEPTION from the
                // invoke method), the vendor flagged an error, or the vendor returned account
                // data.
                if (oServiceStatus.StatusCode == GetStatusCodeFromErrorMessage(ErrorFields.SUCCESS))
                {
                    // A successful call that returns a null response leaves status unset on the
                    // result.
                    if (oPointBankPointBalanceResponse != null)
                    {
                        // The vendor reports business failures through its error flag and its own
                        // errorCode, which GetMarsStatusFromPointBankResponse translates to
                        // platform statuses.
                        if (oPointBankPointBalanceResponse.error)
                        {
                            #region Return error message
                            // The vendor's errorMessage ends up in the status's DisplayMessage.
                            oPointBalanceSearchResult.status = GetMarsStatusFromPointBankResponse(oPointBankPointBalanceResponse.errorCode, oPointBankPointBalanceResponse.errorMessage);
                            #endregion
                        }
                        else
                        {
                            #region Populate PointBalanceResult
                            // Without an account block the result still reports SUCCESS but
                            // carries no participant.
                            if (oPointBankPointBalanceResponse.account != null)
                            {
                                oPointBalanceSearchResult.participant = new Obvifen.MMS.Entities.PointsBank.Participant();

                                oPointBalanceSearchResult.participant.pointBalance = new ParticipantPointBalance();
                                // The balance is nullable: a value such as 1500 becomes the text
                                // 1500 through ToString, and an absent balance stays null rather
                                // than turning into 0.
                                oPointBalanceSearchResult.participant.pointBalance.pointBalance = oPointBankPointBalanceResponse.account.pointBalance.HasValue ? oPointBankPointBalanceResponse.account.pointBalance.ToString() : null;
                            }
                            // SUCCESS is set whether or not an account block came back.
                            oPointBalanceSearchResult.status = PopulateStatus(ErrorFields.SUCCESS, new Dictionary<String, String>(), true);
                            #endregion
                        }
                    }
                }
                else
                {
                    // Carries the timeout or subsystem status from the invoke method straight to
                    // the caller.
                    oPointBalanceSearchResult.status = oServiceStatus;
                }

            }
            catch
            {
                // Rethrown so mapping failures reach the wrapper.
                throw;
            }
            return oPointBalanceSearchResult;
        }

        /// <summary>
        /// Invokes the vendor PointBalance service and gets the response.
        /// </summary>
        /// <param name="pointBankPointBalanceRequest">PointBalance Request object to the vendor.</param>
        /// <param name="dIYPointBank">The DIY point bank object.</param>
        /// <param name="dIYPointBankAttributes">The DIY point bank attributes.</param>
        /// <param name="serviceCallStatus">The service call status.</param>
        /// <returns>PointBalanceResponse</returns>
        private PointBalanceResponse InvokePointBankForPointBalance(PointBalanceRequest pointBankPointBalanceRequest, DIYPointBank dIYPointBank, List<DIYPointBankAttributes> dIYPointBankAttributes, out ServiceStatus serviceCallStatus)
        {
            // Built fresh for every call and never shared with other calls.
            PointBankClient client = null;
            PointBalanceResponse oDIYPointBankPointBalanceResponse = null;
            // Pre-assigned so the out parameter has a value before the try; each branch below
            // replaces it with a parsed status.
            serviceCallStatus = new ServiceStatus();
            try
            {
                // The inner try turns call failures into statuses; the outer try/finally only
                // drops the client reference.
                try
                {
                    // Opens a child event under marsEvent; the PointBalanceServiceId attribute
                    // must hold an integer, because InitializeEvent converts it with
                    // Convert.ToInt32 and empty or non-numeric text throws into the general catch
                    // below.
                    InitializeProviderEvent(marsEvent, GetPointBankAttributeValueByCd("PointBalanceServiceId", dIYPointBankAttributes));

                    #region Initialize Web Service client

                    // Builds the binding, endpoint and optional client certificate from the bank
                    // row and its attributes; a bad IsSecureHttp value throws here.
                    client = BuildWebServiceClient(dIYPointBank, dIYPointBankAttributes);

                    #endregion

                    #region Request the vendor service
                    // The request is serialized to XML and run through MaskSensitiveInfo before
                    // logging; the request object sent to the vendor is not changed, because
                    // masking works on a parsed copy of the text.
                    EventServiceHelper.MakeLogEntry("Sending PointBalanceRequest to PointBank", providerEvent, AppDomain.CurrentDomain.FriendlyName, MaskSensitiveInfo(SerializeObject(pointBankPointBalanceRequest)), Obvifen.MMS.Entities.Performance.Severity.INFO);


                    // Restarts the timer after the client is built and the request is logged, so
                    // the recorded interval covers header setup and the vendor call.
                    providerEvent.StartDateTime = DateTime.Now;


                    // TryParse makes the flag tolerant: a missing attribute, yes, 1 or any text
                    // other than true or false (case-insensitive) counts as false.
                    bool hasRequestHeaders = bool.TryParse(GetPointBankAttributeValueByCd("HasRequestHeaders", dIYPointBankAttributes), out hasRequestHeaders) ? hasRequestHeaders : false;
                    if (hasRequestHeaders)
                    {
                        // Headers added to OperationContext.Current apply only to calls made while
                        // this scope is active, so the vendor call has to stay inside the using
                        // block.
                        using (new OperationContextScope(client.InnerChannel))
                        {
                            string[] requestHeaders;

                            // Collects every RequestHeader row, so a bank can send several headers
                            // by storing the attribute more than once.
                            GetPointBankAttributeValueByCd("RequestHeader", dIYPointBankAttributes, out requestHeaders);

                            // A true flag with no RequestHeader rows still calls the vendor, just
                            // without extra headers.
                            if (requestHeaders != null && requestHeaders.Count() > 0)
                            {
                                foreach (var item in requestHeaders)
                                {
                                    // Each value is name|ciphertext, split at the first pipe: for
                                    // Token|<base64> the header name is Token and the rest is
                                    // Base64-decoded and AES-decrypted for the value. A value with
                                    // no pipe gives IndexOf -1, Substring throws, and the call is
                                    // reported as SUBSYTEM_EXCEPTION.
                                    int startingIndexOfTheValue = item.IndexOf('|');
                                    // Headers are created with an empty namespace; the decrypted
                                    // value is put into the SOAP message.
                                    MessageHeader header = MessageHeader.CreateHeader(item.Substring(0, startingIndexOfTheValue), "", AESEncryptionDecryption.DecryptStringFromBytes_Aes(Convert.FromBase64String(item.Substring(startingIndexOfTheValue + 1))));
                                    OperationContext.Current.OutgoingMessageHeaders.Add(header);
                                }
                            }

                            #region Web Service method call
                            // Runs inside the scope so the headers added above go out with this
                            // message.
                            oDIYPointBankPointBalanceResponse = client.PointBalance(pointBankPointBalanceRequest);
                            #endregion
                        }
                    }
                    else
                    {
                        #region Web Service method call
                        // Without the flag no operation context is set up and only the client's
                        // own configuration applies.
                        oDIYPointBankPointBalanceResponse = client.PointBalance(pointBankPointBalanceRequest);
                        #endregion
                    }
                    // Records END and the end time on the child event before the response is
                    // logged.
                    UpdateProviderEvent(Mode.END);
                    // The response object is logged as it came back, without masking.
                    EventServiceHelper.MakeLogEntry("Received PointBalanceResponse from PointBank", providerEvent, AppDomain.CurrentDomain.FriendlyName, oDIYPointBankPointBalanceResponse, Obvifen.MMS.Entities.Performance.Severity.INFO);
                    // SUCCESS here means only that the call returned; the vendor's own error flag
                    // is examined by the caller.
                    serviceCallStatus = PopulateStatus(ErrorFields.SUCCESS, new Dictionary<String, String>(), true);
                    #endregion
                }
                catch (TimeoutException ex)
                {
                    // TimeoutException is caught before the general Exception, so timeouts get
                    // TIMEOUT rather than the subsystem status.
                    UpdateProviderEvent(Mode.ERROR);
                    // The response stays null, so the caller relies on this status alone.
                    serviceCallStatus = PopulateStatus(ErrorFields.TIMEOUT, new Dictionary<String, String>(), true);
                    EventServiceHelper.MakeLogEntry("ProcessingError", providerEvent, ex, AppDomain.CurrentDomain.FriendlyName, Obvifen.MMS.Entities.Performance.Severity.ERROR);
                }
                catch (Exception ex)
                {
                    // Every other failure, including vendor faults, unreadable header entries and
                    // configuration conversions, maps to SUBSYTEM_EXCEPTION; nothing is rethrown.
                    UpdateProviderEvent(Mode.ERROR);
                    serviceCallStatus = PopulateStatus(ErrorFields.SUBSYTEM_EXCEPTION, new Dictionary<String, String>(), true);
                    EventServiceHelper.MakeLogEntry("ProcessingError", providerEvent, ex, AppDomain.CurrentDomain.FriendlyName, Obvifen.MMS.Entities.Performance.Severity.ERROR);
                }
            }
            finally
            {
                client = null;
            }
            // Null whenever the call failed, so callers check serviceCallStatus before reading the
            // response.
            return oDIYPointBankPointBalanceResponse;
        }

        /// <summary>
        /// Gets the account information for a participant.
        /// </summary>
        /// <param name="participantIdentity">Participant identity container.</param>
        /// <param name="appData">The application data.</param>
        /// <param name="iEvent">The event . </param>
        /// <returns>AccountInfoSearchResult</returns>
        public AccountInfoSearchResult AccountInfo(ParticipantIdentity participantIdentity, ApplicationData appData, IEvent iEvent)
        {
            // Stays null until an early-failure branch or the main flow assigns it.
            AccountInfoSearchResult oAccountInfoSearchResult = null;
            try
            {
                // Set before the lookups so that validation logging and the provider event attach
                // to this call's event.
                marsEvent = iEvent;

                #region Get Point Balance & Attributes Details from DB

                //Get pointBankName from appdata
                string pointBankName = appData.GetAttributeValueByCd("DIYPointBankName");

                //Get the point bank details from DB based on the pointBankName from appdata
                DIYPointBank oDIYPointBank = new DIYPointBank();
                // Bank lookup by the DIYPointBankName attribute; no matching row yields null.
                oDIYPointBank = GetDIYPointBankDetailsByPointBankName(pointBankName);

                // Without a bank row the method stops with PROCESS_FAILURE before validation or
                // any vendor call.
                if (oDIYPointBank == null)
                {
                    // Always null here; the result is first assigned after the lookups.
                    if (oAccountInfoSearchResult == null)
                        oAccountInfoSearchResult = new AccountInfoSearchResult();
                    Dictionary<String, String> pErrorFields = new Dictionary<String, String>();
                    pErrorFields.Add("ExternalServiceCallName", "DIYPointBankSOAP");
                    pErrorFields.Add("ErrorCode", GetStatusCodeFromErrorMessage(ErrorFields.PROCESS_FAILURE).ToString());
                    pErrorFields.Add("ErrorDescription", "ProcessingError");
                    oAccountInfoSearchResult.status = PopulateStatus(ErrorFields.PROCESS_FAILURE, pErrorFields, true);
                    // Logged as text, not as an exception, since nothing was thrown.
                    EventServiceHelper.MakeLogEntry("ProcessingError", marsEvent, AppDomain.CurrentDomain.FriendlyName, "DIYPointBank is null", Obvifen.MMS.Entities.Performance.Severity.ERROR);
                    return oAccountInfoSearchResult;
                }

                //Get the point bank attribute details based on Point Bank Id
                List<DIYPointBankAttributes> oDIYPointBankAttributes = new List<DIYPointBankAttributes>();
                // Attribute rows for the bank just found; they configure credentials, the service
                // id, headers and transport.
                oDIYPointBankAttributes = GetDIYPointBankAttributesByPointBankID(oDIYPointBank.DIYPointBankId);

                // Null and empty lists are both treated as missing configuration.
                if (oDIYPointBankAttributes == null || oDIYPointBankAttributes.Count <= 0)
                {
                    if (oAccountInfoSearchResult == null)
                        oAccountInfoSearchResult = new AccountInfoSearchResult();
                    Dictionary<String, String> pErrorFields = new Dictionary<String, String>();
                    pErrorFields.Add("ExternalServiceCallName", "DIYPointBankSOAP");
                    pErrorFields.Add("ErrorCode", GetStatusCodeFromErrorMessage(ErrorFields.PROCESS_FAILURE).ToString());
                    pErrorFields.Add("ErrorDescription", "ProcessingError");
                    oAccountInfoSearchResult.status = PopulateStatus(ErrorFields.PROCESS_FAILURE, pErrorFields, true);
                    EventServiceHelper.MakeLogEntry("ProcessingError", marsEvent, AppDomain.CurrentDomain.FriendlyName, "DIYPointBankAttributes is null", Obvifen.MMS.Entities.Performance.Severity.ERROR);
                    return oAccountInfoSearchResult;
                }


                #endregion

                // Survives only when validation fails; the success path replaces it.
                oAccountInfoSearchResult = InitializeAccountInfoResponse();

                #region Validate AccountInfo Request

                // Same rule as the balance check: a non-blank account identifier is required.
                ServiceStatus oServiceStatus = ValidateAccountInfoRequest(participantIdentity);

                #endregion

                // Compares the numeric codes parsed from the status and from ErrorFields.SUCCESS.
                if (oServiceStatus.StatusCode == GetStatusCodeFromErrorMessage(ErrorFields.SUCCESS))
                {
                    // Same credential and program-id mapping as the balance request, but into an
                    // AccountInfoRequest.
                    AccountInfoRequest oPointBankAccountInfoRequest = BuildAccountInfoRequest(participantIdentity, appData, oDIYPointBankAttributes);

                    #region Process AccountInfo Service Response

                    // Call failures come back as a status rather than as an exception.
                    oAccountInfoSearchResult = ProcessAccountInfoResponse(oPointBankAccountInfoRequest, appData, iEvent, oDIYPointBank, oDIYPointBankAttributes);

                    #endregion
                }
                else
                {
                    // Returns PARTICIPANT_ERROR without contacting the vendor.
                    oAccountInfoSearchResult.status = oServiceStatus;
                }
            }
            catch
            {
                // Rethrown so the wrapper can log it and answer PROCESS_FAILURE.
                throw;
            }
            return oAccountInfoSearchResult;
        }

        /// <summary>
        /// Initializes the response for AccountInfo service.
        /// </summary>
        /// <returns>AccountInfoSearchResult</returns>
        private AccountInfoSearchResult InitializeAccountInfoResponse()
        {
            AccountInfoSearchResult oAccountInfoSearchResult = null;
            try
            {
                // A bare result; status is set on it only if validation fails.
                oAccountInfoSearchResult = new AccountInfoSearchResult();
                //Initialize AccountInfoResult 
            }
            catch
            {
                throw;
            }
            return oAccountInfoSearchResult;
        }

        /// <summary>
        /// Validates the request for AccountInfo service.
        /// </summary>
        /// <param name="participantIdentity">Participant identity container.</param>
        /// <returns>ServiceStatus</returns>
        private ServiceStatus ValidateAccountInfoRequest(ParticipantIdentity participantIdentity)
        {
            ServiceStatus oServiceStatus = null;
            try
            {
                // Null, empty or whitespace identifiers fail; the account password may be absent.
                if (participantIdentity == null || string.IsNullOrWhiteSpace(participantIdentity.accountIdentifier))
                {
                    // An empty dictionary leaves the template text, braces included, unchanged.
                    oServiceStatus = PopulateStatus(ErrorFields.PARTICIPANT_ERROR, new Dictionary<String, String>(), true);
                    EventServiceHelper.MakeLogEntry("Account Info - Missing AccountIdentifier(s)", marsEvent, AppDomain.CurrentDomain.FriendlyName, "Missing AccountIdentifier(s)", Obvifen.MMS.Entities.Performance.Severity.ERROR);
                }
                else
                {
                    // Null parameters also skip substitution.
                    oServiceStatus = PopulateStatus(ErrorFields.SUCCESS, null, true);

                }
            }
            catch
            {
                throw;
            }
            return oServiceStatus;
        }

        /// <summary>
        /// Builds the request for AccountInfo service.
        /// </summary>
        /// <param name="participantIdentity">Participant identity container.</param>
        /// <param name="appData">The application data.</param>
        /// <param name="dIYPointBankAttributes">The DIY point bank attributes.</param>
        /// <returns>AccountInfoRequest</returns>
        private AccountInfoRequest BuildAccountInfoRequest(ParticipantIdentity participantIdentity, ApplicationData appData, List<DIYPointBankAttributes> dIYPointBankAttributes)
        {
            AccountInfoRequest oPointBankAccountInfoRequest = null;
            try
            {
                // Unmapped fields keep the request type's defaults.
                oPointBankAccountInfoRequest = new AccountInfoRequest();

                #region Initialize Common Authentication Request

                // The authenticate block is sent only when both credential attributes are
                // non-empty.
                string vendorUserName = GetPointBankAttributeValueByCd("RequestBody_UserName", dIYPointBankAttributes);
                string vendorPassword = GetPointBankAttributeValueByCd("RequestBody_Password", dIYPointBankAttributes);

                // With either value missing the request goes without authentication data.
                if (!String.IsNullOrEmpty(vendorUserName) && !String.IsNullOrEmpty(vendorPassword))
                {
                    oPointBankAccountInfoRequest.authenticate = new Authenticate();
                    // A second lookup of the same attribute; it returns the same first matching
                    // row as vendorUserName.
                    oPointBankAccountInfoRequest.authenticate.userName = GetPointBankAttributeValueByCd("RequestBody_UserName", dIYPointBankAttributes);
                    // Invalid Base64 in the password attribute throws FormatException, which
                    // reaches the wrapper.
                    oPointBankAccountInfoRequest.authenticate.password = AESEncryptionDecryption.DecryptStringFromBytes_Aes(Convert.FromBase64String(vendorPassword));
                }

                #endregion

                #region Map account info request data
                //Populate program id
                oPointBankAccountInfoRequest.programId = appData.GetAttributeValueByCd("ProgramId");

                // The validator has already rejected a null identity.
                if (participantIdentity != null)
                {
                    //Populate account number
                    oPointBankAccountInfoRequest.accountNumber = participantIdentity.accountIdentifier;
                    // Copied as received; it reaches the log only if no masking rule clears it.
                    oPointBankAccountInfoRequest.accountPassword = participantIdentity.accountPassword;
                }
                #endregion
            }
            catch
            {
                throw;
            }
            return oPointBankAccountInfoRequest;
        }

        /// <summary>
        /// Processes the response from AccountInfo service.
        /// </summary>
        /// <param name="pointBankAccountInfoRequest">AccountInfo request object from the vendor.</param>
        /// <param name="appData">The application data.</param>
        /// <param name="iEvent">Current event object.</param>
        /// <param name="dIYPointBank">The DIY point bank object.</param>
        /// <param name="dIYPointBankAttributes">The DIY point bank attributes.</param>
        /// <returns>AccountInfoSearchResult</returns>
        private AccountInfoSearchResult ProcessAccountInfoResponse(AccountInfoRequest pointBankAccountInfoRequest,
                                                                          ApplicationData appData, IEvent iEvent, DIYPointBank dIYPointBank,
                                                                          List<DIYPointBankAttributes> dIYPointBankAttributes)
        {
            ServiceStatus oServiceStatus = null;
            AccountInfoResponse objPointBankAccountInfoResponse = null;
            // Created up front so every branch below, including the error branches, can set status
            // on it.
            AccountInfoSearchResult oAccountInfoSearchResult = new AccountInfoSearchResult();
            try
            {
                #region Invoke AccountInfo service & Get response

                // Returns null on any call failure, with the reason in oServiceStatus.
                objPointBankAccountInfoResponse = InvokePointBankForAccountInfo(pointBankAccountInfoRequest, dIYPointBank, dIYPointBankAttributes, out oServiceStatus);

                #endregion

                // Non-SUCCESS call statuses are passed through unchanged in the else branch.
                if (oServiceStatus.StatusCode == GetStatusCodeFromErrorMessage(ErrorFields.SUCCESS))
                {
                    // A successful call returning null leaves status unset.
                    if (objPointBankAccountInfoResponse != null)
                    {
                        // Vendor business errors are translated by
                        // GetMarsStatusFromPointBankResponse, keeping the vendor text as
                        // DisplayMessage.
                        if (objPointBankAccountInfoResponse.error)
                        {
                            #region Return error message
                            oAccountInfoSearchResult.status = GetMarsStatusFromPointBankResponse(objPointBankAccountInfoResponse.errorCode, objPointBankAccountInfoResponse.errorMessage);
                            #endregion
                        }
                        else
                        {
                            #region Populate AccountInfoResult
                            // A second fresh instance replaces the first on the success path; both
                            // are empty at this point.
                            oAccountInfoSearchResult = new AccountInfoSearchResult();

                            // A participant object is present on every successful, non-error
                            // response, even when the vendor sends neither an account nor a
                            // participant block.
                            oAccountInfoSearchResult.participant = new Obvifen.MMS.Entities.PointsBank.Participant();

                            // Balance, redemption flag and identity are mapped only when the
                            // account block exists.
                            if (objPointBankAccountInfoResponse.account != null)
                            {
                                oAccountInfoSearchResult.participant.pointBalance = new ParticipantPointBalance();
                                // Nullable balance: 1500 becomes the text 1500, an absent balance
                                // stays null.
                                oAccountInfoSearchResult.participant.pointBalance.pointBalance = objPointBankAccountInfoResponse.account.pointBalance.HasValue ? objPointBankAccountInfoResponse.account.pointBalance.ToString() : null;

                                oAccountInfoSearchResult.participant.participantConfigurations = new ParticipantConfigurations();
                                // The vendor's allowRedeem value passes straight through.
                                oAccountInfoSearchResult.participant.participantConfigurations.allowRedemption = objPointBankAccountInfoResponse.account.allowRedeem;

                                oAccountInfoSearchResult.participant.participantIdentity = new ParticipantIdentity();
                                // The identifier comes from the vendor's response, not from the
                                // request that was sent.
                                oAccountInfoSearchResult.participant.participantIdentity.accountIdentifier = objPointBankAccountInfoResponse.account.accountNumber;
                                // Always created inside this block, so callers find an empty
                                // collection rather than null when no segments apply.
                                oAccountInfoSearchResult.participant.participantIdentity.accountParms = new Collection<AccountParm>();

                                // Segment and subSegment become named account parameters only when
                                // non-empty, so an account with neither yields an empty
                                // collection.
                                if (!String.IsNullOrEmpty(objPointBankAccountInfoResponse.account.segment))
                                {
                                    AccountParm objSegment = new AccountParm();
                                    objSegment.parmName = "ProductSegment";
                                    objSegment.parmValue = objPointBankAccountInfoResponse.account.segment;
                                    oAccountInfoSearchResult.participant.participantIdentity.accountParms.Add(objSegment);
                                }
                                // Added after the segment entry, so when both exist the collection
                                // holds the segment first.
                                if (!String.IsNullOrEmpty(objPointBankAccountInfoResponse.account.subSegment))
                                {
                                    AccountParm objSubSegment = new AccountParm();
                                    objSubSegment.parmName = "ProductSubSegment";
                                    objSubSegment.parmValue = objPointBankAccountInfoResponse.account.subSegment;
                                    oAccountInfoSearchResult.participant.participantIdentity.accountParms.Add(objSubSegment);
                                }
                            }

                            // Contact details are mapped only when the vendor sends a participant
                            // block.
                            if (objPointBankAccountInfoResponse.participant != null)
                            {
                                oAccountInfoSearchResult.participant.contactInformation = new IndividualInformation();

                                oAccountInfoSearchResult.participant.contactInformation.contactInformation = new ParticipantDemographics();
                                // Email and name fields are copied as sent, nulls included.
                                oAccountInfoSearchResult.participant.contactInformation.contactInformation.emailAddress = objPointBankAccountInfoResponse.participant.emailAddress;

                                oAccountInfoSearchResult.participant.contactInformation.contactInformation.contactName = new ContactName();
                                oAccountInfoSearchResult.participant.contactInformation.contactInformation.contactName.firstName = objPointBankAccountInfoResponse.participant.firstName;
                                oAccountInfoSearchResult.participant.contactInformation.contactInformation.contactName.lastName = objPointBankAccountInfoResponse.participant.lastName;
                                oAccountInfoSearchResult.participant.contactInformation.contactInformation.contactName.middleInitial = objPointBankAccountInfoResponse.participant.middleInitial;

                                // Exactly one address is built from the flat address fields, even
                                // when all of them are null.
                                Address oAddress = new Address();
                                oAddress.addressLine1 = objPointBankAccountInfoResponse.participant.addressLine1;
                                oAddress.addressLine2 = objPointBankAccountInfoResponse.participant.addressLine2;
                                oAddress.city = objPointBankAccountInfoResponse.participant.city;
                                oAddress.countryCode = objPointBankAccountInfoResponse.participant.countryCode;
                                oAddress.postalCode = objPointBankAccountInfoResponse.participant.postalCode;
                                oAddress.stateProvince = objPointBankAccountInfoResponse.participant.stateProvince;

                                // The address collection always holds that single address.
                                oAccountInfoSearchResult.participant.contactInformation.contactInformation.addresses = new Collection<Address>();
                                oAccountInfoSearchResult.participant.contactInformation.contactInformation.addresses.Add(oAddress);

                                // Phone numbers are added in day, night, mobile order, each only
                                // when non-empty, so the collection can be empty.
                                oAccountInfoSearchResult.participant.contactInformation.contactInformation.contactNumbers = new Collection<ContactNumber>();

                                if (!String.IsNullOrEmpty(objPointBankAccountInfoResponse.participant.dayPhoneNumber))
                                {
                                    ContactNumber oContactNumber = new ContactNumber();
                                    oContactNumber.phoneNumber = objPointBankAccountInfoResponse.participant.dayPhoneNumber;
                                    // The vendor's day number is reported as a HOME number.
                                    oContactNumber.phoneType = Obvifen.MMS.Entities.Participant.PhoneType.HOME;
                                    oAccountInfoSearchResult.participant.contactInformation.contactInformation.contactNumbers.Add(oContactNumber);
                                }

                                if (!String.IsNullOrEmpty(objPointBankAccountInfoResponse.participant.nightPhoneNumber))
                                {
                                    ContactNumber oContactNumber = new ContactNumber();
                                    oContactNumber.phoneNumber = objPointBankAccountInfoResponse.participant.nightPhoneNumber;
                                    // The vendor's night number is reported as a BUSINESS number.
                                    oContactNumber.phoneType = Obvifen.MMS.Entities.Participant.PhoneType.BUSINESS;
                                    oAccountInfoSearchResult.participant.contactInformation.contactInformation.contactNumbers.Add(oContactNumber);
                                }

                                if (!String.IsNullOrEmpty(objPointBankAccountInfoResponse.participant.mobilePhoneNumber))
                                {
                                    ContactNumber oContactNumber = new ContactNumber();
                                    oContactNumber.phoneNumber = objPointBankAccountInfoResponse.participant.mobilePhoneNumber;
                                    // The mobile number keeps the MOBILE type.
                                    oContactNumber.phoneType = Obvifen.MMS.Entities.Participant.PhoneType.MOBILE;
                                    oAccountInfoSearchResult.participant.contactInformation.contactInformation.contactNumbers.Add(oContactNumber);
                                }
                            }

                            // SUCCESS is set whichever optional blocks were present.
                            oAccountInfoSearchResult.status = PopulateStatus(ErrorFields.SUCCESS, new Dictionary<String, String>(), true);
                            #endregion
                        }
                    }
                }
                else
                {
                    // Carries TIMEOUT or SUBSYTEM_EXCEPTION from the invoke method.
                    oAccountInfoSearchResult.status = oServiceStatus;
                }
            }
            catch
            {
                // Rethrown so mapping failures reach the wrapper.
                throw;
            }
            return oAccountInfoSearchResult;
        }

        /// <summary>
        /// Invokes the vendor AccountInfo service and gets the response.
        /// </summary>
        /// <param name="pointBankAccountInfoRequest">AccountInfo Request object to the vendor.</param>
        /// <param name="dIYPointBank">The DIY point bank object.</param>
        /// <param name="dIYPointBankAttributes">The DIY point bank attributes.</param>
        /// <param name="serviceCallStatus">The service call status.</param>
        /// <returns>AccountInfoResponse</returns>
        private AccountInfoResponse InvokePointBankForAccountInfo(AccountInfoRequest pointBankAccountInfoRequest, DIYPointBank dIYPointBank, List<DIYPointBankAttributes> dIYPointBankAttributes, out ServiceStatus serviceCallStatus)
        {
            PointBankClient client = null;
            AccountInfoResponse oDIYPointBankAccountInfoResponse = null;
            // Pre-assigned so the out parameter is set on every path; each branch below replaces
            // it.
            serviceCallStatus = new ServiceStatus();
            try
            {
                try
                {
                    // The AccountInfoServiceId attribute must hold an integer for the child event;
                    // a missing value throws into the general catch.
                    InitializeProviderEvent(marsEvent, GetPointBankAttributeValueByCd("AccountInfoServiceId", dIYPointBankAttributes));

                    #region Initialize Web Service client

                    // A new client per call, built from the bank address and transport attributes.
                    client = BuildWebServiceClient(dIYPointBank, dIYPointBankAttributes);

                    #endregion

                    #region Request the vendor service
                    // The serialized request is masked before logging; the request that is sent
                    // stays unmasked.
                    EventServiceHelper.MakeLogEntry("Sending AccountInfoRequest to PointBank", providerEvent, AppDomain.CurrentDomain.FriendlyName, MaskSensitiveInfo(SerializeObject(pointBankAccountInfoRequest)), Obvifen.MMS.Entities.Performance.Severity.INFO);


                    // Timing restarts here, so the event covers header setup and the call itself.
                    providerEvent.StartDateTime = DateTime.Now;


                    // Any value other than a parseable true disables custom headers.
                    bool hasRequestHeaders = bool.TryParse(GetPointBankAttributeValueByCd("HasRequestHeaders", dIYPointBankAttributes), out hasRequestHeaders) ? hasRequestHeaders : false;
                    if (hasRequestHeaders)
                    {
                        // Outgoing headers apply only within this operation scope, so the call has
                        // to stay inside it.
                        using (new OperationContextScope(client.InnerChannel))
                        {
                            string[] requestHeaders;

                            // All RequestHeader rows, in stored order.
                            GetPointBankAttributeValueByCd("RequestHeader", dIYPointBankAttributes, out requestHeaders);

                            if (requestHeaders != null && requestHeaders.Count() > 0)
                            {
                                foreach (var item in requestHeaders)
                                {
                                    // Splits at the first pipe: header name before it, Base64 AES
                                    // ciphertext after it; a value with no pipe makes Substring
                                    // throw and the call reports SUBSYTEM_EXCEPTION.
                                    int startingIndexOfTheValue = item.IndexOf('|');
                                    MessageHeader header = MessageHeader.CreateHeader(item.Substring(0, startingIndexOfTheValue), "", AESEncryptionDecryption.DecryptStringFromBytes_Aes(Convert.FromBase64String(item.Substring(startingIndexOfTheValue + 1))));
                                    OperationContext.Current.OutgoingMessageHeaders.Add(header);
                                }
                            }

                            #region Web Service method call
                            // Sent while the scope holds the added headers.
                            oDIYPointBankAccountInfoResponse = client.AccountInfo(pointBankAccountInfoRequest);
                            #endregion
                        }
                    }
                    else
                    {
                        #region Web Service method call
                        // The plain path, with no operation context.
                        oDIYPointBankAccountInfoResponse = client.AccountInfo(pointBankAccountInfoRequest);
                        #endregion
                    }
                    // Marks the child event END with its end time.
                    UpdateProviderEvent(Mode.END);
                    // The response is logged unmasked.
                    EventServiceHelper.MakeLogEntry("Received AccountInfoResponse from PointBank", providerEvent, AppDomain.CurrentDomain.FriendlyName, oDIYPointBankAccountInfoResponse, Obvifen.MMS.Entities.Performance.Severity.INFO);
                    // Means the call returned; vendor-level errors are checked by
                    // ProcessAccountInfoResponse.
                    serviceCallStatus = PopulateStatus(ErrorFields.SUCCESS, new Dictionary<String, String>(), true);
                    #endregion
                }
                catch (TimeoutException ex)
                {
                    // Timeouts are caught first and reported as TIMEOUT.
                    UpdateProviderEvent(Mode.ERROR);
                    serviceCallStatus = PopulateStatus(ErrorFields.TIMEOUT, new Dictionary<String, String>(), true);
                    EventServiceHelper.MakeLogEntry("ProcessingError", providerEvent, ex, AppDomain.CurrentDomain.FriendlyName, Obvifen.MMS.Entities.Performance.Severity.ERROR);
                }
                catch (Exception ex)
                {
                    // All other failures map to SUBSYTEM_EXCEPTION and are not rethrown.
                    UpdateProviderEvent(Mode.ERROR);
                    serviceCallStatus = PopulateStatus(ErrorFields.SUBSYTEM_EXCEPTION, new Dictionary<String, String>(), true);
                    EventServiceHelper.MakeLogEntry("ProcessingError", providerEvent, ex, AppDomain.CurrentDomain.FriendlyName, Obvifen.MMS.Entities.Performance.Severity.ERROR);
                }
            }
            finally
            {
                client = null;
            }
            // Null after any failure.
            return oDIYPointBankAccountInfoResponse;
        }

        /// <summary>
        /// Redeems the points.
        /// </summary>
        /// <param name="searchOptions">RedeemPointsSearchOptions</param>
        /// <param name="appData">The application data.</param>
        /// <param name="iEvent">The event . </param>
        /// <returns>RedeemPointsSearchResult</returns>
        public RedeemPointsSearchResult RedeemPoints(RedeemPointsSearchOptions searchOptions, ApplicationData appData, IEvent iEvent)
        {
            // Stays null until an early-failure branch or the main flow assigns it.
            RedeemPointsSearchResult oRedeemPointsSearchResult = null;
            try
            {
                // Must come before validation, since ValidateRedeemPointsRequest logs against
                // marsEvent.
                marsEvent = iEvent;

                #region Get Point Balance & Attributes Details from DB

                //Get pointBankName from appdata
                string pointBankName = appData.GetAttributeValueByCd("DIYPointBankName");

                //Get the point bank details from DB based on the pointBankName from appdata
                DIYPointBank oDIYPointBank = new DIYPointBank();
                // Bank lookup by appData's DIYPointBankName; no matching row gives null.
                oDIYPointBank = GetDIYPointBankDetailsByPointBankName(pointBankName);

                // No bank row: PROCESS_FAILURE before any points are touched.
                if (oDIYPointBank == null)
                {
                    // Always null here.
                    if (oRedeemPointsSearchResult == null)
                        oRedeemPointsSearchResult = new RedeemPointsSearchResult();
                    Dictionary<String, String> pErrorFields = new Dictionary<String, String>();
                    pErrorFields.Add("ExternalServiceCallName", "DIYPointBankSOAP");
                    pErrorFields.Add("ErrorCode", GetStatusCodeFromErrorMessage(ErrorFields.PROCESS_FAILURE).ToString());
                    pErrorFields.Add("ErrorDescription", "ProcessingError");
                    oRedeemPointsSearchResult.status = PopulateStatus(ErrorFields.PROCESS_FAILURE, pErrorFields, true);
                    EventServiceHelper.MakeLogEntry("ProcessingError", marsEvent, AppDomain.CurrentDomain.FriendlyName, "DIYPointBank is null", Obvifen.MMS.Entities.Performance.Severity.ERROR);
                    return oRedeemPointsSearchResult;
                }

                //Get the point bank attribute details based on Point Bank Id
                List<DIYPointBankAttributes> oDIYPointBankAttributes = new List<DIYPointBankAttributes>();
                // Attribute rows supplying credentials, the RedeemPointsServiceId and transport
                // settings.
                oDIYPointBankAttributes = GetDIYPointBankAttributesByPointBankID(oDIYPointBank.DIYPointBankId);

                // Empty and null lists both stop the redemption with PROCESS_FAILURE.
                if (oDIYPointBankAttributes == null || oDIYPointBankAttributes.Count <= 0)
                {
                    if (oRedeemPointsSearchResult == null)
                        oRedeemPointsSearchResult = new RedeemPointsSearchResult();
                    Dictionary<String, String> pErrorFields = new Dictionary<String, String>();
                    pErrorFields.Add("ExternalServiceCallName", "DIYPointBankSOAP");
                    pErrorFields.Add("ErrorCode", GetStatusCodeFromErrorMessage(ErrorFields.PROCESS_FAILURE).ToString());
                    pErrorFields.Add("ErrorDescription", "ProcessingError");
                    oRedeemPointsSearchResult.status = PopulateStatus(ErrorFields.PROCESS_FAILURE, pErrorFields, true);
                    EventServiceHelper.MakeLogEntry("ProcessingError", marsEvent, AppDomain.CurrentDomain.FriendlyName, "DIYPointBankAttributes is null", Obvifen.MMS.Entities.Performance.Severity.ERROR);
                    return oRedeemPointsSearchResult;
                }


                #endregion

                // Kept only if validation fails.
                oRedeemPointsSearchResult = InitializeRedeemPointsResponse();

                #region Validate RedeemPoints Request

                // Checks only that a present currentOrderId is numeric; amounts, account and
                // invoice are not validated here.
                ServiceStatus oServiceStatus = ValidateRedeemPointsRequest(searchOptions);

                #endregion

                // Numeric comparison against the SUCCESS code.
                if (oServiceStatus.StatusCode == GetStatusCodeFromErrorMessage(ErrorFields.SUCCESS))
                {
                    // Convert.ToInt64 in the builder relies on this validation having accepted the
                    // order id.
                    RedeemPointsRequest oPointBankRedeemPointsRequest = BuildRedeemPointsRequest(searchOptions, appData, oDIYPointBankAttributes);

                    #region Process RedeemPoints Service Response

                    // The vendor call is made inside; failures come back as a status.
                    oRedeemPointsSearchResult = ProcessRedeemPointsResponse(oPointBankRedeemPointsRequest, appData, iEvent, oDIYPointBank, oDIYPointBankAttributes);

                    #endregion
                }
                else
                {
                    // Returns INVALID_DATA_TYPE naming currentOrderId, with no vendor call.
                    oRedeemPointsSearchResult.status = oServiceStatus;
                }
            }
            catch
            {
                // Rethrown so the wrapper answers PROCESS_FAILURE.
                throw;
            }

            return oRedeemPointsSearchResult;
        }

        /// <summary>
        /// Initializes the response for RedeemPoints service.
        /// </summary>
        /// <returns>RedeemPointsSearchResult</returns>
        private RedeemPointsSearchResult InitializeRedeemPointsResponse()
        {
            RedeemPointsSearchResult oRedeemPointsSearchResult = null;
            try
            {
                // A bare result; transactionInformation is set only on a successful vendor answer.
                oRedeemPointsSearchResult = new RedeemPointsSearchResult();
                //Initialize RedeemPointsResult 
            }
            catch
            {
                throw;
            }
            return oRedeemPointsSearchResult;
        }

        /// <summary>
        /// Validates the request for RedeemPoints service.
        /// </summary>
        /// <param name="searchOptions">RedeemPointsSearchOptions.</param>
        /// <returns>ServiceStatus</returns>
        private ServiceStatus ValidateRedeemPointsRequest(RedeemPointsSearchOptions searchOptions)
        {
            ServiceStatus oServiceStatus = null;
            try
            {
                // Validation applies only when the whole chain down to currentOrderId is non-null;
                // a missing options object, details, order information or order id is accepted as
                // SUCCESS.
                if (searchOptions != null && searchOptions.redemptionDetails != null && searchOptions.redemptionDetails.orderInformation != null &&
                    searchOptions.redemptionDetails.orderInformation.currentOrderId != null)
                {
                    long numberOrderId;
                    // long.TryParse accepts an optional sign and surrounding whitespace: 00042
                    // passes, while 12A or a value above Int64.MaxValue fails.
                    bool isOrderIdValid = long.TryParse(searchOptions.redemptionDetails.orderInformation.currentOrderId, out numberOrderId);
                    if (!isOrderIdValid)
                    {
                        // The field name substitutes into the INVALID_DATA_TYPE template and, with
                        // braces stripped, names the offending field.
                        Dictionary<String, String> pErrorFields = new Dictionary<String, String>();
                        pErrorFields.Add("RequiredFieldName", "currentOrderId");
                        oServiceStatus = PopulateStatus(ErrorFields.INVALID_DATA_TYPE, pErrorFields, true);
                        EventServiceHelper.MakeLogEntry("RedeemPoints - currentOrderId", marsEvent, AppDomain.CurrentDomain.FriendlyName, "Invalid data type for currentOrderId", Obvifen.MMS.Entities.Performance.Severity.ERROR);
                        // Returns at once, so SUCCESS below is never reached for a bad id.
                        return oServiceStatus;
                    }
                }

                // Reached for valid ids and for every request that carries no order id at all.
                oServiceStatus = PopulateStatus(ErrorFields.SUCCESS, null, true);
            }
            catch
            {
                throw;
            }
            return oServiceStatus;
        }

        /// <summary>
        /// Builds the request for RedeemPoints service.
        /// </summary>
        /// <param name="searchOptions">RedeemPointsSearchOptions.</param>
        /// <param name="appData">The application data.</param>
        /// <param name="dIYPointBankAttributes">The DIY point bank attributes.</param>
        /// <returns>RedeemPointsRequest</returns>
        private RedeemPointsRequest BuildRedeemPointsRequest(RedeemPointsSearchOptions searchOptions, ApplicationData appData, List<DIYPointBankAttributes> dIYPointBankAttributes)
        {
            RedeemPointsRequest oPointBankRedeemPointsRequest = null;
            try
            {
                // Unmapped fields keep their defaults, so a request with no redemption details
                // sends zeroes and nulls.
                oPointBankRedeemPointsRequest = new RedeemPointsRequest();

                #region Initialize Common Authentication Request

                // Credentials come from the bank's attribute rows, not from the caller.
                string vendorUserName = GetPointBankAttributeValueByCd("RequestBody_UserName", dIYPointBankAttributes);
                string vendorPassword = GetPointBankAttributeValueByCd("RequestBody_Password", dIYPointBankAttributes);

                // The authenticate block is omitted unless both values are non-empty.
                if (!String.IsNullOrEmpty(vendorUserName) && !String.IsNullOrEmpty(vendorPassword))
                {
                    oPointBankRedeemPointsRequest.authenticate = new Authenticate();
                    // Same first-match lookup as vendorUserName.
                    oPointBankRedeemPointsRequest.authenticate.userName = GetPointBankAttributeValueByCd("RequestBody_UserName", dIYPointBankAttributes);
                    // Invalid Base64 throws FormatException and the wrapper answers
                    // PROCESS_FAILURE.
                    oPointBankRedeemPointsRequest.authenticate.password = AESEncryptionDecryption.DecryptStringFromBytes_Aes(Convert.FromBase64String(vendorPassword));
                }

                #endregion

                #region Map redeem points request data
                //Populate program id
                oPointBankRedeemPointsRequest.programId = appData.GetAttributeValueByCd("ProgramId");

                // Null options pass validation, so every mapping below is guarded.
                if (searchOptions != null)
                {
                    if (searchOptions.participantIdentity != null)
                    {
                        //Populate account number
                        oPointBankRedeemPointsRequest.accountNumber = searchOptions.participantIdentity.accountIdentifier;
                        // Copied as received; whether it is logged depends on the masking rules.
                        oPointBankRedeemPointsRequest.accountPassword = searchOptions.participantIdentity.accountPassword;
                    }
                    // Order and redemption blocks are mapped independently; either may be absent.
                    if (searchOptions.redemptionDetails != null)
                    {
                        //Poulate the request information
                        if (searchOptions.redemptionDetails.orderInformation != null)
                        {
                            // Convert.ToInt64 of a null id gives 0; a non-null id has already
                            // passed long.TryParse, so 00042 becomes 42.
                            oPointBankRedeemPointsRequest.orderNumber = Convert.ToInt64(searchOptions.redemptionDetails.orderInformation.currentOrderId); //Requires conversion
                            // A missing total becomes 0, and the explicit cast to long drops any
                            // fractional part, so 19.99 would become 19.
                            oPointBankRedeemPointsRequest.orderTotalAmount = searchOptions.redemptionDetails.orderInformation.orderTotalAmount.HasValue ? (long)searchOptions.redemptionDetails.orderInformation.orderTotalAmount.Value : 0;
                        }
                        // The supplemental cash amount, cast to decimal, and the point amount both
                        // default to 0 when absent.
                        if (searchOptions.redemptionDetails.redemptionInformation != null)
                        {
                            //Poulate the request information
                            oPointBankRedeemPointsRequest.supplementalCashAmount = searchOptions.redemptionDetails.redemptionInformation.supplementalCashAmount.HasValue ? (decimal)searchOptions.redemptionDetails.redemptionInformation.supplementalCashAmount.Value : 0;
                            // The point amount is copied as given; a missing amount becomes 0
                            // rather than failing.
                            oPointBankRedeemPointsRequest.pointRedemptionAmount = searchOptions.redemptionDetails.redemptionInformation.pointAmount.HasValue ? searchOptions.redemptionDetails.redemptionInformation.pointAmount.Value : 0;

                            // Copied as given, possibly null.
                            oPointBankRedeemPointsRequest.invoiceNumber = searchOptions.redemptionDetails.redemptionInformation.invoiceId;
                        }
                    }
                }
                #endregion
            }
            catch
            {
                throw;
            }
            return oPointBankRedeemPointsRequest;
        }

        /// <summary>
        /// Processes the response from RedeemPoints service.
        /// </summary>
        /// <param name="pointBankRedeemPointsRequest">RedeemPoints request object from the vendor.</param>
        /// <param name="appData">The application data.</param>
        /// <param name="iEvent">Current event object.</param>
        /// <param name="dIYPointBank">The DIY point bank object.</param>
        /// <param name="dIYPointBankAttributes">The DIY point bank attributes.</param>
        /// <returns>RedeemPointsSearchResult</returns>
        private RedeemPointsSearchResult ProcessRedeemPointsResponse(RedeemPointsRequest pointBankRedeemPointsRequest, ApplicationData appData,
                                                                          IEvent iEvent, DIYPointBank dIYPointBank, List<DIYPointBankAttributes> dIYPointBankAttributes)
        {
            RedeemPointsResponse oPointBankRedeemPointsResponse = null;
            RedeemPointsSearchResult oRedeemPointsSearchResult = null;
            ServiceStatus objServiceStatus = null;

            try
            {
                // A placeholder; the invoke method's out parameter replaces it.
                objServiceStatus = new ServiceStatus();
                // Created before the call so every branch can set status on it.
                oRedeemPointsSearchResult = new RedeemPointsSearchResult();

                #region RedeemPoints Service call

                // Returns null on any call failure, with the reason in objServiceStatus.
                oPointBankRedeemPointsResponse = InvokePointBankForRedeemPoints(pointBankRedeemPointsRequest, dIYPointBank, dIYPointBankAttributes, out objServiceStatus);

                #endregion

                // Non-SUCCESS call statuses pass through unchanged in the else branch.
                if (objServiceStatus.StatusCode == GetStatusCodeFromErrorMessage(ErrorFields.SUCCESS))
                {
                    #region Populate Response
                    // A successful call returning null leaves status unset.
                    if (oPointBankRedeemPointsResponse != null)
                    {
                        // Vendor business errors such as insufficient points arrive through this
                        // flag and are translated below.
                        if (oPointBankRedeemPointsResponse.error)
                        {
                            #region Return error message
                            // No transaction information is set when the vendor declines.
                            oRedeemPointsSearchResult.status = GetMarsStatusFromPointBankResponse(oPointBankRedeemPointsResponse.errorCode, oPointBankRedeemPointsResponse.errorMessage);
                            #endregion
                        }
                        else
                        {
                            #region Populate RedeemPointsResult
                            oRedeemPointsSearchResult.transactionInformation = new TransactionInformation();
                            // The vendor's transactionNumber is exposed as the reference code;
                            // cancel and return requests send an originalTransactionId back to the
                            // vendor as originalTransactionNumber.
                            oRedeemPointsSearchResult.transactionInformation.transactionReferenceCode = oPointBankRedeemPointsResponse.transactionNumber;

                            // SUCCESS only after the vendor reports no error.
                            oRedeemPointsSearchResult.status = PopulateStatus(ErrorFields.SUCCESS, new Dictionary<String, String>(), true);
                            #endregion
                        }
                    }
                    #endregion
                }
                else
                {
                    // TIMEOUT or SUBSYTEM_EXCEPTION from the invoke method.
                    oRedeemPointsSearchResult.status = objServiceStatus;
                }
            }
            catch
            {
                throw;
            }

            return oRedeemPointsSearchResult;
        }

        /// <summary>
        /// Invokes the vendor RedeemPoints service and gets the response.
        /// </summary>
        /// <param name="pointBankRedeemPointsRequest">RedeemPoints Request object to the vendor.</param>
        /// <param name="dIYPointBank">The DIY point bank object.</param>
        /// <param name="dIYPointBankAttributes">The DIY point bank attributes.</param>
        /// <param name="serviceCallStatus">The service call status.</param>
        /// <returns>RedeemPointsResponse</returns>
        private RedeemPointsResponse InvokePointBankForRedeemPoints(RedeemPointsRequest pointBankRedeemPointsRequest, DIYPointBank dIYPointBank, List<DIYPointBankAttributes> dIYPointBankAttributes, out ServiceStatus serviceCallStatus)
        {
            PointBankClient client = null;
            RedeemPointsResponse oDIYPointBankRedeemPointsResponse = null;
            // Pre-assigned so the out parameter is set on every path.
            serviceCallStatus = new ServiceStatus();
            try
            {
                try
                {
                    // The RedeemPointsServiceId attribute must parse as an integer for the child
                    // event.
                    InitializeProviderEvent(marsEvent, GetPointBankAttributeValueByCd("RedeemPointsServiceId", dIYPointBankAttributes));

                    #region Initialize Web Service client

                    // A fresh client per redemption.
                    client = BuildWebServiceClient(dIYPointBank, dIYPointBankAttributes);

                    #endregion

                    #region Request the vendor service
                    // The masked request goes to the log; the unmasked request goes to the vendor.
                    EventServiceHelper.MakeLogEntry("Sending RedeemPointsRequest to PointBank", providerEvent, AppDomain.CurrentDomain.FriendlyName, MaskSensitiveInfo(SerializeObject(pointBankRedeemPointsRequest)), Obvifen.MMS.Entities.Performance.Severity.INFO);


                    // Timing restarts here, covering headers and the call.
                    providerEvent.StartDateTime = DateTime.Now;


                    // Only a parseable true enables custom headers.
                    bool hasRequestHeaders = bool.TryParse(GetPointBankAttributeValueByCd("HasRequestHeaders", dIYPointBankAttributes), out hasRequestHeaders) ? hasRequestHeaders : false;
                    if (hasRequestHeaders)
                    {
                        // Headers must be added and the call made within this scope.
                        using (new OperationContextScope(client.InnerChannel))
                        {
                            string[] requestHeaders;

                            // Every RequestHeader row, in stored order.
                            GetPointBankAttributeValueByCd("RequestHeader", dIYPointBankAttributes, out requestHeaders);

                            if (requestHeaders != null && requestHeaders.Count() > 0)
                            {
                                foreach (var item in requestHeaders)
                                {
                                    // name|ciphertext split at the first pipe; a value without a
                                    // pipe makes Substring throw and the call reports
                                    // SUBSYTEM_EXCEPTION.
                                    int startingIndexOfTheValue = item.IndexOf('|');
                                    MessageHeader header = MessageHeader.CreateHeader(item.Substring(0, startingIndexOfTheValue), "", AESEncryptionDecryption.DecryptStringFromBytes_Aes(Convert.FromBase64String(item.Substring(startingIndexOfTheValue + 1))));
                                    OperationContext.Current.OutgoingMessageHeaders.Add(header);
                                }
                            }

                            #region Web Service method call
                            // Sent with the added headers.
                            oDIYPointBankRedeemPointsResponse = client.RedeemPoints(pointBankRedeemPointsRequest);
                            #endregion
                        }
                    }
                    else
                    {
                        #region Web Service method call
                        // Sent without an operation context.
                        oDIYPointBankRedeemPointsResponse = client.RedeemPoints(pointBankRedeemPointsRequest);
                        #endregion
                    }
                    // Marks the child event END.
                    UpdateProviderEvent(Mode.END);
                    // The vendor response is logged without masking.
                    EventServiceHelper.MakeLogEntry("Received RedeemPointsResponse from PointBank", providerEvent, AppDomain.CurrentDomain.FriendlyName, oDIYPointBankRedeemPointsResponse, Obvifen.MMS.Entities.Performance.Severity.INFO);
                    // The call returned; whether the vendor accepted the redemption is checked by
                    // the caller through the error flag.
                    serviceCallStatus = PopulateStatus(ErrorFields.SUCCESS, new Dictionary<String, String>(), true);
                    #endregion
                }
                catch (TimeoutException ex)
                {
                    // A timeout is reported as TIMEOUT with no retry and no follow-up query to the
                    // vendor.
                    UpdateProviderEvent(Mode.ERROR);
                    serviceCallStatus = PopulateStatus(ErrorFields.TIMEOUT, new Dictionary<String, String>(), true);
                    EventServiceHelper.MakeLogEntry("ProcessingError", providerEvent, ex, AppDomain.CurrentDomain.FriendlyName, Obvifen.MMS.Entities.Performance.Severity.ERROR);
                }
                catch (Exception ex)
                {
                    // Every other exception maps to SUBSYTEM_EXCEPTION and is not rethrown.
                    UpdateProviderEvent(Mode.ERROR);
                    serviceCallStatus = PopulateStatus(ErrorFields.SUBSYTEM_EXCEPTION, new Dictionary<String, String>(), true);
                    EventServiceHelper.MakeLogEntry("ProcessingError", providerEvent, ex, AppDomain.CurrentDomain.FriendlyName, Obvifen.MMS.Entities.Performance.Severity.ERROR);
                }
            }
            finally
            {
                client = null;
            }
            // Null after any failure.
            return oDIYPointBankRedeemPointsResponse;
        }

        /// <summary>
        /// Cancels the points.
        /// </summary>
        /// <param name="searchOptions">CancelPointsSearchOptions.</param>
        /// <param name="appData">The application data.</param>
        /// <param name="iEvent">The event . </param>
        /// <returns>CancelPointsSearchResult</returns>
        public CancelPointsSearchResult CancelPoints(CancelPointsSearchOptions searchOptions, ApplicationData appData, IEvent iEvent)
        {
            // Stays null until an early-failure branch or the main flow assigns it.
            CancelPointsSearchResult oCancelPointsSearchResult = null;
            try
            {
                // Set before validation, whose log entries read marsEvent.
                marsEvent = iEvent;

                #region Get Point Balance & Attributes Details from DB

                //Get pointBankName from appdata
                string pointBankName = appData.GetAttributeValueByCd("DIYPointBankName");

                //Get the point bank details from DB based on the pointBankName from appdata
                DIYPointBank oDIYPointBank = new DIYPointBank();
                // Bank lookup by appData's DIYPointBankName.
                oDIYPointBank = GetDIYPointBankDetailsByPointBankName(pointBankName);

                // No bank row: PROCESS_FAILURE and no cancel request.
                if (oDIYPointBank == null)
                {
                    // Always null here.
                    if (oCancelPointsSearchResult == null)
                        oCancelPointsSearchResult = new CancelPointsSearchResult();
                    Dictionary<String, String> pErrorFields = new Dictionary<String, String>();
                    pErrorFields.Add("ExternalServiceCallName", "DIYPointBankSOAP");
                    pErrorFields.Add("ErrorCode", GetStatusCodeFromErrorMessage(ErrorFields.PROCESS_FAILURE).ToString());
                    pErrorFields.Add("ErrorDescription", "ProcessingError");
                    oCancelPointsSearchResult.status = PopulateStatus(ErrorFields.PROCESS_FAILURE, pErrorFields, true);
                    EventServiceHelper.MakeLogEntry("ProcessingError", marsEvent, AppDomain.CurrentDomain.FriendlyName, "DIYPointBank is null", Obvifen.MMS.Entities.Performance.Severity.ERROR);
                    return oCancelPointsSearchResult;
                }

                //Get the point bank attribute details based on Point Bank Id
                List<DIYPointBankAttributes> oDIYPointBankAttributes = new List<DIYPointBankAttributes>();
                // Attribute rows with credentials, the ReturnPointsServiceId used for cancels, and
                // transport settings.
                oDIYPointBankAttributes = GetDIYPointBankAttributesByPointBankID(oDIYPointBank.DIYPointBankId);

                // Null and empty attribute lists both stop the cancel.
                if (oDIYPointBankAttributes == null || oDIYPointBankAttributes.Count <= 0)
                {
                    if (oCancelPointsSearchResult == null)
                        oCancelPointsSearchResult = new CancelPointsSearchResult();
                    Dictionary<String, String> pErrorFields = new Dictionary<String, String>();
                    pErrorFields.Add("ExternalServiceCallName", "DIYPointBankSOAP");
                    pErrorFields.Add("ErrorCode", GetStatusCodeFromErrorMessage(ErrorFields.PROCESS_FAILURE).ToString());
                    pErrorFields.Add("ErrorDescription", "ProcessingError");
                    oCancelPointsSearchResult.status = PopulateStatus(ErrorFields.PROCESS_FAILURE, pErrorFields, true);
                    EventServiceHelper.MakeLogEntry("ProcessingError", marsEvent, AppDomain.CurrentDomain.FriendlyName, "DIYPointBankAttributes is null", Obvifen.MMS.Entities.Performance.Severity.ERROR);
                    return oCancelPointsSearchResult;
                }


                #endregion

                // Kept only if validation fails.
                oCancelPointsSearchResult = InitializeCancelPointsResponse();

                #region Validate Cancel Request

                // Checks that the current and original order ids, when present, are numeric.
                ServiceStatus oServiceStatus = ValidateCancelPointsRequest(searchOptions);

                #endregion

                // Numeric comparison with the SUCCESS code.
                if (oServiceStatus.StatusCode == GetStatusCodeFromErrorMessage(ErrorFields.SUCCESS))
                {
                    // A cancel is sent to the vendor as a ReturnPointsRequest; the vendor
                    // interface used here has no separate cancel operation.
                    ReturnPointsRequest oPointBankCancelPointsRequest = BuildCancelPointsRequest(searchOptions, appData, oDIYPointBankAttributes);

                    #region Process CancelPoints Service Response

                    // Calls the vendor's ReturnPoints operation inside.
                    oCancelPointsSearchResult = ProcessCancelPointsResponse(oPointBankCancelPointsRequest, appData, iEvent, oDIYPointBank, oDIYPointBankAttributes);

                    #endregion
                }
                else
                {
                    // INVALID_DATA_TYPE naming whichever order id failed first.
                    oCancelPointsSearchResult.status = oServiceStatus;
                }
            }
            catch
            {
                // Rethrown so the wrapper answers PROCESS_FAILURE.
                throw;
            }
            return oCancelPointsSearchResult;
        }

        /// <summary>
        /// Initializes the response for CancelPoints service.
        /// </summary>
        /// <returns>CancelPointsSearchResult</returns>
        private CancelPointsSearchResult InitializeCancelPointsResponse()
        {
            CancelPointsSearchResult oCancelPointsSearchResult = null;
            try
            {
                // A bare result; transactionInformation is set only when the vendor accepts the
                // cancel.
                oCancelPointsSearchResult = new CancelPointsSearchResult();
                //Initialize CancelPointsResult 
            }
            catch
            {
                throw;
            }
            return oCancelPointsSearchResult;
        }

        /// <summary>
        /// Validates the request for CancelPoints service.
        /// </summary>
        /// <param name="searchOptions">CancelPointsSearchOptions.</param>
        /// <returns>ServiceStatus</returns>
        private ServiceStatus ValidateCancelPointsRequest(CancelPointsSearchOptions searchOptions)
        {
            ServiceStatus oServiceStatus = null;
            try
            {
                // Order ids are checked only when the options, cancel details and cancel order
                // information all exist; otherwise the request is accepted.
                if (searchOptions != null && searchOptions.cancelDetails != null && searchOptions.cancelDetails.cancelOrderInformation != null)
                {
                    // currentOrderId is checked before originalOrderId, so when both are bad only
                    // currentOrderId is reported.
                    if (searchOptions.cancelDetails.cancelOrderInformation.currentOrderId != null)
                    {
                        long numberOrderId;
                        // TryParse accepts optional sign and whitespace; 12A or an out-of-range
                        // value fails.
                        bool isOrderIdValid = long.TryParse(searchOptions.cancelDetails.cancelOrderInformation.currentOrderId, out numberOrderId);
                        if (!isOrderIdValid)
                        {
                            Dictionary<String, String> pErrorFields = new Dictionary<String, String>();
                            // Names the failing field in the INVALID_DATA_TYPE detail text.
                            pErrorFields.Add("RequiredFieldName", "currentOrderId");
                            oServiceStatus = PopulateStatus(ErrorFields.INVALID_DATA_TYPE, pErrorFields, true);
                            EventServiceHelper.MakeLogEntry("CancelPoints - currentOrderId", marsEvent, AppDomain.CurrentDomain.FriendlyName, "Invalid data type for currentOrderId", Obvifen.MMS.Entities.Performance.Severity.ERROR);
                            return oServiceStatus;
                        }
                    }
                    // A null original order id is allowed and becomes 0 in the builder.
                    if (searchOptions.cancelDetails.cancelOrderInformation.originalOrderId != null)
                    {
                        long numberOrderId;
                        // Same numeric rule as the current order id.
                        bool isOrderIdValid = long.TryParse(searchOptions.cancelDetails.cancelOrderInformation.originalOrderId, out numberOrderId);
                        if (!isOrderIdValid)
                        {
                            Dictionary<String, String> pErrorFields = new Dictionary<String, String>();
                            // Names originalOrderId in the detail text.
                            pErrorFields.Add("RequiredFieldName", "originalOrderId");
                            oServiceStatus = PopulateStatus(ErrorFields.INVALID_DATA_TYPE, pErrorFields, true);
                            EventServiceHelper.MakeLogEntry("CancelPoints - originalOrderId", marsEvent, AppDomain.CurrentDomain.FriendlyName, "Invalid data type for originalOrderId", Obvifen.MMS.Entities.Performance.Severity.ERROR);
                            return oServiceStatus;
                        }
                    }
                }
                // Reached when both present ids are numeric or when there is nothing to check.
                oServiceStatus = PopulateStatus(ErrorFields.SUCCESS, null, true);
            }
            catch
            {
                throw;
            }
            return oServiceStatus;
        }

        /// <summary>
        /// Builds the request for CancelPoints service.
        /// </summary>
        /// <param name="searchOptions">CancelPointsSearchOptions.</param>
        /// <param name="appData">The application data.</param>
        /// <param name="dIYPointBankAttributes">The DIY point bank attributes.</param>
        /// <returns>ReturnPointsRequest</returns>
        private ReturnPointsRequest BuildCancelPointsRequest(CancelPointsSearchOptions searchOptions, ApplicationData appData, List<DIYPointBankAttributes> dIYPointBankAttributes)
        {
            ReturnPointsRequest oPointBankCancelPointsRequest = null;
            try
            {
                // The vendor's return request type carries cancels too.
                oPointBankCancelPointsRequest = new ReturnPointsRequest();

                #region Initialize Common Authentication Request

                // Credentials from the bank's attribute rows.
                string vendorUserName = GetPointBankAttributeValueByCd("RequestBody_UserName", dIYPointBankAttributes);
                string vendorPassword = GetPointBankAttributeValueByCd("RequestBody_Password", dIYPointBankAttributes);

                // The authenticate block is sent only with both values present.
                if (!String.IsNullOrEmpty(vendorUserName) && !String.IsNullOrEmpty(vendorPassword))
                {
                    oPointBankCancelPointsRequest.authenticate = new Authenticate();
                    // Same first matching row as vendorUserName.
                    oPointBankCancelPointsRequest.authenticate.userName = GetPointBankAttributeValueByCd("RequestBody_UserName", dIYPointBankAttributes);
                    // Invalid Base64 throws and reaches the wrapper.
                    oPointBankCancelPointsRequest.authenticate.password = AESEncryptionDecryption.DecryptStringFromBytes_Aes(Convert.FromBase64String(vendorPassword));
                }

                #endregion

                #region Map cancel points request data
                //Populate program id
                oPointBankCancelPointsRequest.programId = appData.GetAttributeValueByCd("ProgramId");

                // Null options pass validation, so each mapping is guarded.
                if (searchOptions != null)
                {
                    if (searchOptions.participantIdentity != null)
                    {
                        //Populate account number
                        oPointBankCancelPointsRequest.accountNumber = searchOptions.participantIdentity.accountIdentifier;
                        // Copied as received; masking rules decide whether it is logged.
                        oPointBankCancelPointsRequest.accountPassword = searchOptions.participantIdentity.accountPassword;
                    }
                    // Cancel information and order information are mapped independently.
                    if (searchOptions.cancelDetails != null)
                    {
                        // Missing amounts default to 0; cash is cast to decimal.
                        if (searchOptions.cancelDetails.cancelInformation != null)
                        {
                            //Poulate the request information
                            oPointBankCancelPointsRequest.supplementalCashAmount = searchOptions.cancelDetails.cancelInformation.supplementalCashAmount.HasValue ? (decimal)searchOptions.cancelDetails.cancelInformation.supplementalCashAmount.Value : 0;
                            // Points being cancelled go into the return amount field.
                            oPointBankCancelPointsRequest.pointReturnAmount = searchOptions.cancelDetails.cancelInformation.pointAmount.HasValue ? searchOptions.cancelDetails.cancelInformation.pointAmount.Value : 0;
                            oPointBankCancelPointsRequest.invoiceNumber = searchOptions.cancelDetails.cancelInformation.invoiceId;
                            // Links the cancel to the vendor transaction that the earlier
                            // redemption reported.
                            oPointBankCancelPointsRequest.originalTransactionNumber = searchOptions.cancelDetails.cancelInformation.originalTransactionId;
                        }
                        // Order numbers are mapped only when the cancel order block exists;
                        // otherwise both stay at the request's defaults.
                        if (searchOptions.cancelDetails.cancelOrderInformation != null)
                        {
                            // Convert.ToInt64 of null gives 0; otherwise the id has passed
                            // long.TryParse.
                            oPointBankCancelPointsRequest.originalOrderNumber = Convert.ToInt64(searchOptions.cancelDetails.cancelOrderInformation.originalOrderId);
                            // Same conversion rule for the current order id.
                            oPointBankCancelPointsRequest.orderNumber = Convert.ToInt64(searchOptions.cancelDetails.cancelOrderInformation.currentOrderId);
                        }

                    }
                }
                #endregion
            }
            catch
            {
                throw;
            }
            return oPointBankCancelPointsRequest;
        }

        /// <summary>
        /// Processes the response from CancelPoints service.
        /// </summary>
        /// <param name="pointBankCancelPointsRequest">CancelPoints request object from the vendor.</param>
        /// <param name="appData">The application data.</param>
        /// <param name="iEvent">Current event object.</param>
        /// <param name="dIYPointBank">The DIY point bank object.</param>
        /// <param name="dIYPointBankAttributes">The DIY point bank attributes.</param>
        /// <returns>CancelPointsSearchResult</returns>
        private CancelPointsSearchResult ProcessCancelPointsResponse(ReturnPointsRequest pointBankCancelPointsRequest, ApplicationData appData,
                                                                          IEvent iEvent, DIYPointBank dIYPointBank, List<DIYPointBankAttributes> dIYPointBankAttributes)
        {
            ServiceStatus oServiceStatus = null;
            ReturnPointsResponse oPointBankCancelPointsResponse = null;
            CancelPointsSearchResult oCancelPointsSearchResult = null;

            try
            {
                // Created before the call so status can be set on every branch.
                oCancelPointsSearchResult = new CancelPointsSearchResult();

                #region Invoke CancelPoints service & Get response

                // Null on any call failure, with the reason in oServiceStatus.
                oPointBankCancelPointsResponse = InvokePointBankForCancelPoints(pointBankCancelPointsRequest, dIYPointBank, dIYPointBankAttributes, out oServiceStatus);

                #endregion

                // Non-SUCCESS call statuses are returned as they are.
                if (oServiceStatus.StatusCode == GetStatusCodeFromErrorMessage(ErrorFields.SUCCESS))
                {
                    #region Populate Response
                    // A null response after a successful call leaves status unset.
                    if (oPointBankCancelPointsResponse != null)
                    {
                        // Vendor business errors come through this flag.
                        if (oPointBankCancelPointsResponse.error)
                        {
                            #region Return error message
                            // Translated with the vendor message kept as DisplayMessage.
                            oCancelPointsSearchResult.status = GetMarsStatusFromPointBankResponse(oPointBankCancelPointsResponse.errorCode, oPointBankCancelPointsResponse.errorMessage);
                            #endregion
                        }
                        else
                        {
                            #region Populate CancelPointsResult
                            oCancelPointsSearchResult.transactionInformation = new TransactionInformation();
                            // The vendor's transaction number for the cancel becomes the reference
                            // code.
                            oCancelPointsSearchResult.transactionInformation.transactionReferenceCode = oPointBankCancelPointsResponse.transactionNumber;

                            // SUCCESS only after the vendor reports no error.
                            oCancelPointsSearchResult.status = PopulateStatus(ErrorFields.SUCCESS, new Dictionary<String, String>(), true);
                            #endregion
                        }
                    }
                    #endregion
                }
                else
                {
                    // TIMEOUT or SUBSYTEM_EXCEPTION from the invoke method.
                    oCancelPointsSearchResult.status = oServiceStatus;
                }
            }
            catch
            {
                throw;
            }
            return oCancelPointsSearchResult;
        }

        /// <summary>
        /// Invokes the vendor CancelPoints service and gets the response.
        /// </summary>
        /// <param name="pointBankCancelPointsRequest">CancelPoints Request object to the vendor.</param>
        /// <param name="dIYPointBank">The DIY point bank object.</param>
        /// <param name="dIYPointBankAttributes">The DIY point bank attributes.</param>
        /// <param name="serviceCallStatus">The service call status.</param>
        /// <returns>ReturnPointsResponse</returns>
        private ReturnPointsResponse InvokePointBankForCancelPoints(ReturnPointsRequest pointBankCancelPointsRequest, DIYPointBank dIYPointBank, List<DIYPointBankAttributes> dIYPointBankAttributes, out ServiceStatus serviceCallStatus)
        {
            PointBankClient client = null;
            ReturnPointsResponse oDIYPointBankCancelPointsResponse = null;
            // Pre-assigned so the out parameter is set on every path.
            serviceCallStatus = new ServiceStatus();
            try
            {
                try
                {
                    // Cancels are timed under the ReturnPointsServiceId, so in events they share a
                    // service id with returns.
                    InitializeProviderEvent(marsEvent, GetPointBankAttributeValueByCd("ReturnPointsServiceId", dIYPointBankAttributes));

                    #region Initialize Web Service client

                    // A fresh client per call.
                    client = BuildWebServiceClient(dIYPointBank, dIYPointBankAttributes);

                    #endregion

                    #region Request the vendor service
                    // The log label reads ReturnPointsRequest because that is the vendor operation
                    // being called.
                    EventServiceHelper.MakeLogEntry("Sending ReturnPointsRequest to PointBank", providerEvent, AppDomain.CurrentDomain.FriendlyName, MaskSensitiveInfo(SerializeObject(pointBankCancelPointsRequest)), Obvifen.MMS.Entities.Performance.Severity.INFO);


                    // Timing restarts here.
                    providerEvent.StartDateTime = DateTime.Now;


                    // Only a parseable true enables custom headers.
                    bool hasRequestHeaders = bool.TryParse(GetPointBankAttributeValueByCd("HasRequestHeaders", dIYPointBankAttributes), out hasRequestHeaders) ? hasRequestHeaders : false;
                    if (hasRequestHeaders)
                    {
                        // Headers must be added and the call made within this scope.
                        using (new OperationContextScope(client.InnerChannel))
                        {
                            string[] requestHeaders;

                            // Every RequestHeader row, in stored order.
                            GetPointBankAttributeValueByCd("RequestHeader", dIYPointBankAttributes, out requestHeaders);

                            if (requestHeaders != null && requestHeaders.Count() > 0)
                            {
                                foreach (var item in requestHeaders)
                                {
                                    // name|ciphertext split at the first pipe; no pipe makes
                                    // Substring throw and the call reports SUBSYTEM_EXCEPTION.
                                    int startingIndexOfTheValue = item.IndexOf('|');
                                    MessageHeader header = MessageHeader.CreateHeader(item.Substring(0, startingIndexOfTheValue), "", AESEncryptionDecryption.DecryptStringFromBytes_Aes(Convert.FromBase64String(item.Substring(startingIndexOfTheValue + 1))));
                                    OperationContext.Current.OutgoingMessageHeaders.Add(header);
                                }
                            }

                            #region Web Service method call
                            // The vendor's ReturnPoints operation, called with the headers added
                            // above.
                            oDIYPointBankCancelPointsResponse = client.ReturnPoints(pointBankCancelPointsRequest);
                            #endregion
                        }
                    }
                    else
                    {
                        #region Web Service method call
                        // The same operation without an operation context.
                        oDIYPointBankCancelPointsResponse = client.ReturnPoints(pointBankCancelPointsRequest);
                        #endregion
                    }
                    // Marks the child event END.
                    UpdateProviderEvent(Mode.END);
                    // Logged unmasked.
                    EventServiceHelper.MakeLogEntry("Received ReturnPointsResponse from PointBank", providerEvent, AppDomain.CurrentDomain.FriendlyName, oDIYPointBankCancelPointsResponse, Obvifen.MMS.Entities.Performance.Severity.INFO);
                    // The call returned; vendor acceptance is checked by the caller.
                    serviceCallStatus = PopulateStatus(ErrorFields.SUCCESS, new Dictionary<String, String>(), true);
                    #endregion
                }
                catch (TimeoutException ex)
                {
                    // Timeout first, reported as TIMEOUT.
                    UpdateProviderEvent(Mode.ERROR);
                    serviceCallStatus = PopulateStatus(ErrorFields.TIMEOUT, new Dictionary<String, String>(), true);
                    EventServiceHelper.MakeLogEntry("ProcessingError", providerEvent, ex, AppDomain.CurrentDomain.FriendlyName, Obvifen.MMS.Entities.Performance.Severity.ERROR);
                }
                catch (Exception ex)
                {
                    // All other failures become SUBSYTEM_EXCEPTION.
                    UpdateProviderEvent(Mode.ERROR);
                    serviceCallStatus = PopulateStatus(ErrorFields.SUBSYTEM_EXCEPTION, new Dictionary<String, String>(), true);
                    EventServiceHelper.MakeLogEntry("ProcessingError", providerEvent, ex, AppDomain.CurrentDomain.FriendlyName, Obvifen.MMS.Entities.Performance.Severity.ERROR);
                }
            }
            finally
            {
                client = null;
            }
            // Null after any failure.
            return oDIYPointBankCancelPointsResponse;
        }

        /// <summary>
        /// Returns the points.
        /// </summary>
        /// <param name="searchOptions">ReturnPointsSearchOptions.</param>
        /// <param name="appData">The application data.</param>
        /// <param name="iEvent">The event . </param>
        /// <returns>ReturnPointsSearchResult</returns>
        public ReturnPointsSearchResult ReturnPoints(ReturnPointsSearchOptions searchOptions, ApplicationData appData, IEvent iEvent)
        {
            // Stays null until an early-failure branch or the main flow assigns it.
            ReturnPointsSearchResult oReturnPointsSearchResult = null;
            try
            {
                // Set before validation logging and before the provider event is created.
                marsEvent = iEvent;

                #region Get Point Balance & Attributes Details from DB

                //Get pointBankName from appdata
                string pointBankName = appData.GetAttributeValueByCd("DIYPointBankName");

                //Get the point bank details from DB based on the pointBankName from appdata
                DIYPointBank oDIYPointBank = new DIYPointBank();
                // Bank lookup by appData's DIYPointBankName.
                oDIYPointBank = GetDIYPointBankDetailsByPointBankName(pointBankName);

                // No bank row: PROCESS_FAILURE without a vendor call.
                if (oDIYPointBank == null)
                {
                    // Always null here.
                    if (oReturnPointsSearchResult == null)
                        oReturnPointsSearchResult = new ReturnPointsSearchResult();
                    Dictionary<String, String> pErrorFields = new Dictionary<String, String>();
                    pErrorFields.Add("ExternalServiceCallName", "DIYPointBankSOAP");
                    pErrorFields.Add("ErrorCode", GetStatusCodeFromErrorMessage(ErrorFields.PROCESS_FAILURE).ToString());
                    pErrorFields.Add("ErrorDescription", "ProcessingError");
                    oReturnPointsSearchResult.status = PopulateStatus(ErrorFields.PROCESS_FAILURE, pErrorFields, true);
                    EventServiceHelper.MakeLogEntry("ProcessingError", marsEvent, AppDomain.CurrentDomain.FriendlyName, "DIYPointBank is null", Obvifen.MMS.Entities.Performance.Severity.ERROR);
                    return oReturnPointsSearchResult;
                }

                //Get the point bank attribute details based on Point Bank Id
                List<DIYPointBankAttributes> oDIYPointBankAttributes = new List<DIYPointBankAttributes>();
                // Attribute rows with credentials, the ReturnPointsServiceId and transport
                // settings.
                oDIYPointBankAttributes = GetDIYPointBankAttributesByPointBankID(oDIYPointBank.DIYPointBankId);

                // Null or empty attributes stop the return.
                if (oDIYPointBankAttributes == null || oDIYPointBankAttributes.Count <= 0)
                {
                    if (oReturnPointsSearchResult == null)
                        oReturnPointsSearchResult = new ReturnPointsSearchResult();
                    Dictionary<String, String> pErrorFields = new Dictionary<String, String>();
                    pErrorFields.Add("ExternalServiceCallName", "DIYPointBankSOAP");
                    pErrorFields.Add("ErrorCode", GetStatusCodeFromErrorMessage(ErrorFields.PROCESS_FAILURE).ToString());
                    pErrorFields.Add("ErrorDescription", "ProcessingError");
                    oReturnPointsSearchResult.status = PopulateStatus(ErrorFields.PROCESS_FAILURE, pErrorFields, true);
                    EventServiceHelper.MakeLogEntry("ProcessingError", marsEvent, AppDomain.CurrentDomain.FriendlyName, "DIYPointBankAttributes is null", Obvifen.MMS.Entities.Performance.Severity.ERROR);
                    return oReturnPointsSearchResult;
                }


                #endregion

                // Kept only if validation fails.
                oReturnPointsSearchResult = InitializeReturnPointsResponse();

                #region Validate Cancel Request

                // Same checks as for cancels, applied to the return order information.
                ServiceStatus oServiceStatus = ValidateReturnPointsRequest(searchOptions);

                #endregion

                // Numeric comparison with the SUCCESS code.
                if (oServiceStatus.StatusCode == GetStatusCodeFromErrorMessage(ErrorFields.SUCCESS))
                {
                    // Builds the same request type as a cancel, filled from the return details.
                    ReturnPointsRequest oPointBankReturnPointsRequest = BuildReturnPointsRequest(searchOptions, appData, oDIYPointBankAttributes);

                    #region Process ReturnPoints Service Response

                    // Calls the vendor's ReturnPoints operation inside.
                    oReturnPointsSearchResult = ProcessReturnPointsResponse(oPointBankReturnPointsRequest, appData, iEvent, oDIYPointBank, oDIYPointBankAttributes);

                    #endregion
                }
                else
                {
                    // INVALID_DATA_TYPE naming the first bad order id.
                    oReturnPointsSearchResult.status = oServiceStatus;
                }
            }
            catch
            {
                // Rethrown so the wrapper answers PROCESS_FAILURE.
                throw;
            }
            return oReturnPointsSearchResult;
        }

        /// <summary>
        /// Initializes the response for ReturnPoints service.
        /// </summary>
        /// <returns>ReturnPointsSearchResult</returns>
        private ReturnPointsSearchResult InitializeReturnPointsResponse()
        {
            ReturnPointsSearchResult oReturnPointsSearchResult = null;
            try
            {
                // A bare result; transactionInformation is set only when the vendor accepts the
                // return.
                oReturnPointsSearchResult = new ReturnPointsSearchResult();
                //Initialize ReturnPointsResult 
            }
            catch
            {
                throw;
            }
            return oReturnPointsSearchResult;
        }

        /// <summary>
        /// Validates the request for ReturnPoints service.
        /// </summary>
        /// <param name="searchOptions">ReturnPointsSearchOptions.</param>
        /// <returns>ServiceStatus</returns>
        private ServiceStatus ValidateReturnPointsRequest(ReturnPointsSearchOptions searchOptions)
        {
            ServiceStatus oServiceStatus = null;
            try
            {
                // Checks run only when the options, return details and return order information
                // all exist.
                if (searchOptions != null && searchOptions.returnDetails != null && searchOptions.returnDetails.returnOrderInformation != null)
                {
                    // The current order id is checked first, so it is the one reported when both
                    // are bad.
                    if (searchOptions.returnDetails.returnOrderInformation.currentOrderId != null)
                    {
                        long numberOrderId;
                        // TryParse: 00042 passes, 4.2 or 12A fails.
                        bool isOrderIdValid = long.TryParse(searchOptions.returnDetails.returnOrderInformation.currentOrderId, out numberOrderId);
                        if (!isOrderIdValid)
                        {
                            Dictionary<String, String> pErrorFields = new Dictionary<String, String>();
                            pErrorFields.Add("RequiredFieldName", "currentOrderId");
                            oServiceStatus = PopulateStatus(ErrorFields.INVALID_DATA_TYPE, pErrorFields, true);
                            EventServiceHelper.MakeLogEntry("ReturnPoints - currentOrderId", marsEvent, AppDomain.CurrentDomain.FriendlyName, "Invalid data type for currentOrderId", Obvifen.MMS.Entities.Performance.Severity.ERROR);
                            return oServiceStatus;
                        }
                    }
                    // A null original order id is allowed and later becomes 0.
                    if (searchOptions.returnDetails.returnOrderInformation.originalOrderId != null)
                    {
                        long numberOrderId;
                        // Same numeric rule as the current id.
                        bool isOrderIdValid = long.TryParse(searchOptions.returnDetails.returnOrderInformation.originalOrderId, out numberOrderId);
                        if (!isOrderIdValid)
                        {
                            Dictionary<String, String> pErrorFields = new Dictionary<String, String>();
                            pErrorFields.Add("RequiredFieldName", "originalOrderId");
                            oServiceStatus = PopulateStatus(ErrorFields.INVALID_DATA_TYPE, pErrorFields, true);
                            EventServiceHelper.MakeLogEntry("ReturnPoints - originalOrderId", marsEvent, AppDomain.CurrentDomain.FriendlyName, "Invalid data type for originalOrderId", Obvifen.MMS.Entities.Performance.Severity.ERROR);
                            return oServiceStatus;
                        }
                    }
                }
                // Reached when both present ids are numeric or when nothing was supplied.
                oServiceStatus = PopulateStatus(ErrorFields.SUCCESS, null, true);
            }
            catch
            {
                throw;
            }
            return oServiceStatus;
        }

        /// <summary>
        /// Builds the request for ReturnPoints service.
        /// </summary>
        /// <param name="searchOptions">ReturnPointsSearchOptions.</param>
        /// <param name="appData">The application data.</param>
        /// <param name="dIYPointBankAttributes">The DIY point bank attributes.</param>
        /// <returns>ReturnPointsRequest</returns>
        private ReturnPointsRequest BuildReturnPointsRequest(ReturnPointsSearchOptions searchOptions, ApplicationData appData, List<DIYPointBankAttributes> dIYPointBankAttributes)
        {
            ReturnPointsRequest oPointBankReturnPointsRequest = null;
            try
            {
                // Unmapped fields keep their defaults.
                oPointBankReturnPointsRequest = new ReturnPointsRequest();

                #region Initialize Common Authentication Request

                // Credentials from the bank's attribute rows.
                string vendorUserName = GetPointBankAttributeValueByCd("RequestBody_UserName", dIYPointBankAttributes);
                string vendorPassword = GetPointBankAttributeValueByCd("RequestBody_Password", dIYPointBankAttributes);

                // The authenticate block is sent only when both values are non-empty.
                if (!String.IsNullOrEmpty(vendorUserName) && !String.IsNullOrEmpty(vendorPassword))
                {
                    oPointBankReturnPointsRequest.authenticate = new Authenticate();
                    oPointBankReturnPointsRequest.authenticate.userName = GetPointBankAttributeValueByCd("RequestBody_UserName", dIYPointBankAttributes);
                    // Invalid Base64 throws FormatException and the wrapper answers
                    // PROCESS_FAILURE.
                    oPointBankReturnPointsRequest.authenticate.password = AESEncryptionDecryption.DecryptStringFromBytes_Aes(Convert.FromBase64String(vendorPassword));
                }

                #endregion

                #region Map return points request data
                //Populate program id
                oPointBankReturnPointsRequest.programId = appData.GetAttributeValueByCd("ProgramId");

                // Null options pass validation, so each mapping is guarded.
                if (searchOptions != null)
                {
                    if (searchOptions.participantIdentity != null)
                    {
                        //Populate account number
                        oPointBankReturnPointsRequest.accountNumber = searchOptions.participantIdentity.accountIdentifier;
                        // Copied as received; masking decides whether it is logged.
                        oPointBankReturnPointsRequest.accountPassword = searchOptions.participantIdentity.accountPassword;
                    }
                    // Return information and order information are mapped independently.
                    if (searchOptions.returnDetails != null)
                    {
                        // Missing amounts default to 0; cash is cast to decimal.
                        if (searchOptions.returnDetails.returnInformation != null)
                        {
                            //Poulate the request information
                            oPointBankReturnPointsRequest.supplementalCashAmount = searchOptions.returnDetails.returnInformation.supplementalCashAmount.HasValue ? (decimal)searchOptions.returnDetails.returnInformation.supplementalCashAmount.Value : 0;
                            // Points being returned go into the return amount field.
                            oPointBankReturnPointsRequest.pointReturnAmount = searchOptions.returnDetails.returnInformation.pointAmount.HasValue ? searchOptions.returnDetails.returnInformation.pointAmount.Value : 0;
                            oPointBankReturnPointsRequest.invoiceNumber = searchOptions.returnDetails.returnInformation.invoiceId;
                            // Ties the return to the vendor transaction it reverses.
                            oPointBankReturnPointsRequest.originalTransactionNumber = searchOptions.returnDetails.returnInformation.originalTransactionId;
                        }
                        // Order numbers are set only when the order block exists.
                        if (searchOptions.returnDetails.returnOrderInformation != null)
                        {
                            // Null gives 0; a non-null id has already passed long.TryParse.
                            oPointBankReturnPointsRequest.originalOrderNumber = Convert.ToInt64(searchOptions.returnDetails.returnOrderInformation.originalOrderId);
                            // Same conversion for the current order id.
                            oPointBankReturnPointsRequest.orderNumber = Convert.ToInt64(searchOptions.returnDetails.returnOrderInformation.currentOrderId);
                        }

                    }
                }
                #endregion
            }
            catch
            {
                throw;
            }
            return oPointBankReturnPointsRequest;
        }

        /// <summary>
        /// Processes the response from ReturnPoints service.
        /// </summary>
        /// <param name="pointBankReturnPointsRequest">ReturnPoints request object from the vendor.</param>
        /// <param name="appData">The application data.</param>
        /// <param name="iEvent">Current event object.</param>
        /// <param name="dIYPointBank">The DIY point bank object.</param>
        /// <param name="dIYPointBankAttributes">The DIY point bank attributes.</param>
        /// <returns>ReturnPointsSearchResult</returns>
        private ReturnPointsSearchResult ProcessReturnPointsResponse(ReturnPointsRequest pointBankReturnPointsRequest, ApplicationData appData,
                                                                          IEvent iEvent, DIYPointBank dIYPointBank, List<DIYPointBankAttributes> dIYPointBankAttributes)
        {
            ServiceStatus oServiceStatus = null;
            ReturnPointsResponse oPointBankReturnPointsResponse = null;
            ReturnPointsSearchResult oReturnPointsSearchResult = null;

            try
            {
                // Created before the call so status can be set on every branch.
                oReturnPointsSearchResult = new ReturnPointsSearchResult();

                #region Invoke ReturnPoints service & Get response

                // Null on any call failure, with the reason in oServiceStatus.
                oPointBankReturnPointsResponse = InvokePointBankForReturnPoints(pointBankReturnPointsRequest, dIYPointBank, dIYPointBankAttributes, out oServiceStatus);

                #endregion

                // Non-SUCCESS call statuses are returned as they are.
                if (oServiceStatus.StatusCode == GetStatusCodeFromErrorMessage(ErrorFields.SUCCESS))
                {
                    #region Populate Response
                    // A null response after a successful call leaves status unset.
                    if (oPointBankReturnPointsResponse != null)
                    {
                        // Vendor business errors come through this flag.
                        if (oPointBankReturnPointsResponse.error)
                        {
                            #region Return error message
                            // Translated, with the vendor message kept as DisplayMessage.
                            oReturnPointsSearchResult.status = GetMarsStatusFromPointBankResponse(oPointBankReturnPointsResponse.errorCode, oPointBankReturnPointsResponse.errorMessage);
                            #endregion
                        }
                        else
                        {
                            #region Populate ReturnPointsResult
                            oReturnPointsSearchResult.transactionInformation = new TransactionInformation();
                            // The vendor's transaction number for the return becomes the reference
                            // code.
                            oReturnPointsSearchResult.transactionInformation.transactionReferenceCode = oPointBankReturnPointsResponse.transactionNumber;

                            // SUCCESS only when the vendor reports no error.
                            oReturnPointsSearchResult.status = PopulateStatus(ErrorFields.SUCCESS, new Dictionary<String, String>(), true);
                            #endregion
                        }
                    }
                    #endregion
                }
                else
                {
                    // TIMEOUT or SUBSYTEM_EXCEPTION from the invoke method.
                    oReturnPointsSearchResult.status = oServiceStatus;
                }
            }
            catch
            {
                throw;
            }
            return oReturnPointsSearchResult;
        }

        /// <summary>
        /// Invokes the vendor ReturnPoints service and gets the response.
        /// </summary>
        /// <param name="pointBankReturnPointsRequest">ReturnPoints Request object to the vendor.</param>
        /// <param name="dIYPointBank">The DIY point bank object.</param>
        /// <param name="dIYPointBankAttributes">The DIY point bank attributes.</param>
        /// <param name="serviceCallStatus">The service call status.</param>
        /// <returns>ReturnPointsResponse</returns>
        private ReturnPointsResponse InvokePointBankForReturnPoints(ReturnPointsRequest pointBankReturnPointsRequest, DIYPointBank dIYPointBank, List<DIYPointBankAttributes> dIYPointBankAttributes, out ServiceStatus serviceCallStatus)
        {
            PointBankClient client = null;
            ReturnPointsResponse oDIYPointBankReturnPointsResponse = null;
            // Pre-assigned so the out parameter is set on every path.
            serviceCallStatus = new ServiceStatus();
            try
            {
                try
                {
                    // The ReturnPointsServiceId attribute must parse as an integer.
                    InitializeProviderEvent(marsEvent, GetPointBankAttributeValueByCd("ReturnPointsServiceId", dIYPointBankAttributes));

                    #region Initialize Web Service client

                    // A fresh client per call.
                    client = BuildWebServiceClient(dIYPointBank, dIYPointBankAttributes);

                    #endregion

                    #region Request the DIY vendor service
                    // The masked request goes to the log; the vendor receives the original.
                    EventServiceHelper.MakeLogEntry("Sending ReturnPointsRequest to PointBank", providerEvent, AppDomain.CurrentDomain.FriendlyName, MaskSensitiveInfo(SerializeObject(pointBankReturnPointsRequest)), Obvifen.MMS.Entities.Performance.Severity.INFO);


                    // Timing restarts here.
                    providerEvent.StartDateTime = DateTime.Now;


                    // Only a parseable true enables custom headers.
                    bool hasRequestHeaders = bool.TryParse(GetPointBankAttributeValueByCd("HasRequestHeaders", dIYPointBankAttributes), out hasRequestHeaders) ? hasRequestHeaders : false;
                    if (hasRequestHeaders)
                    {
                        // Headers must be added and the call made within this scope.
                        using (new OperationContextScope(client.InnerChannel))
                        {
                            string[] requestHeaders;

                            // Every RequestHeader row, in stored order.
                            GetPointBankAttributeValueByCd("RequestHeader", dIYPointBankAttributes, out requestHeaders);

                            if (requestHeaders != null && requestHeaders.Count() > 0)
                            {
                                foreach (var item in requestHeaders)
                                {
                                    // name|ciphertext split at the first pipe; no pipe makes
                                    // Substring throw and the call reports SUBSYTEM_EXCEPTION.
                                    int startingIndexOfTheValue = item.IndexOf('|');
                                    MessageHeader header = MessageHeader.CreateHeader(item.Substring(0, startingIndexOfTheValue), "", AESEncryptionDecryption.DecryptStringFromBytes_Aes(Convert.FromBase64String(item.Substring(startingIndexOfTheValue + 1))));
                                    OperationContext.Current.OutgoingMessageHeaders.Add(header);
                                }
                            }

                            #region Web Service method call
                            // Sent with the added headers.
                            oDIYPointBankReturnPointsResponse = client.ReturnPoints(pointBankReturnPointsRequest);
                            #endregion
                        }
                    }
                    else
                    {
                        #region Web Service method call
                        // Sent without an operation context.
                        oDIYPointBankReturnPointsResponse = client.ReturnPoints(pointBankReturnPointsRequest);
                        #endregion
                    }
                    // Marks the child event END.
                    UpdateProviderEvent(Mode.END);
                    // Logged unmasked.
                    EventServiceHelper.MakeLogEntry("Received ReturnPointsResponse from PointBank", providerEvent, AppDomain.CurrentDomain.FriendlyName, oDIYPointBankReturnPointsResponse, Obvifen.MMS.Entities.Performance.Severity.INFO);
                    // The call returned; vendor acceptance is checked by the caller.
                    serviceCallStatus = PopulateStatus(ErrorFields.SUCCESS, new Dictionary<String, String>(), true);
                    #endregion
                }
                catch (TimeoutException ex)
                {
                    // Timeout first, reported as TIMEOUT.
                    UpdateProviderEvent(Mode.ERROR);
                    serviceCallStatus = PopulateStatus(ErrorFields.TIMEOUT, new Dictionary<String, String>(), true);
                    EventServiceHelper.MakeLogEntry("ProcessingError", providerEvent, ex, AppDomain.CurrentDomain.FriendlyName, Obvifen.MMS.Entities.Performance.Severity.ERROR);
                }
                catch (Exception ex)
                {
                    // All other failures become SUBSYTEM_EXCEPTION.
                    UpdateProviderEvent(Mode.ERROR);
                    serviceCallStatus = PopulateStatus(ErrorFields.SUBSYTEM_EXCEPTION, new Dictionary<String, String>(), true);
                    EventServiceHelper.MakeLogEntry("ProcessingError", providerEvent, ex, AppDomain.CurrentDomain.FriendlyName, Obvifen.MMS.Entities.Performance.Severity.ERROR);
                }
            }
            finally
            {
                client = null;
            }
            // Null after any failure.
            return oDIYPointBankReturnPointsResponse;
        }

        #region GetDIYPointBank & Attributes

        /// <summary>
        /// Gets the DIY point bank details by point bank name.
        /// </summary>
        /// <param name="pointBankName">Point bank name.</param>
        /// <returns>DIYPointBank</returns>
        private DIYPointBank GetDIYPointBankDetailsByPointBankName(string pointBankName)
        {
            List<DIYPointBank> oDIYPointBankDetails = null;
            DIYPointBank result = null;
            // Parameter container for the stored-procedure repository; PointBankName is its only
            // key.
            Dictionary<string, object> oDIYPointBankContainer = new Dictionary<string, object>();

            try
            {
                oDIYPointBankContainer["PointBankName"] = pointBankName;

                // A CommerceFulfillment entry must exist in configuration, because reading
                // ConnectionString from a missing entry throws NullReferenceException.
                string connectionString = ConfigurationManager.ConnectionStrings["CommerceFulfillment"].ConnectionString;
                // A new repository replaces the public property on every lookup, so any value
                // assigned to it from outside is overwritten.
                DIYPointBankAccessRepository = new SqlStoredProcedureDataAccess<DIYPointBank>();

                // ToList runs the query at once; when several rows match, only the first is used.
                oDIYPointBankDetails = DIYPointBankAccessRepository.List(oDIYPointBankContainer).ToList<DIYPointBank>();
                if (oDIYPointBankDetails.Count != 0)
                    result = oDIYPointBankDetails[0];
                // Null when no row matched; callers treat that as a missing bank.
                return result;
            }
            catch
            {
                // Database errors are rethrown to the typed overload and from there to the
                // wrapper.
                throw;
            }
        }

        /// <summary>
        /// Gets the DIY point bank attributes.
        /// </summary>
        /// <param name="pointBankID">Point Bank Id.</param>
        /// <returns>List of DIYPointBankAttributes</returns>
        private List<DIYPointBankAttributes> GetDIYPointBankAttributesByPointBankID(int pointBankID)
        {
            List<DIYPointBankAttributes> oDIYPointBankAttributes = null;
            Dictionary<string, object> oDIYPointBankAttributesContainer = new Dictionary<string, object>();

            try
            {
                // The key name DIYPointBankId is what the repository receives; the id comes from
                // the bank row just loaded.
                oDIYPointBankAttributesContainer["DIYPointBankId"] = pointBankID;

                string connectionString = ConfigurationManager.ConnectionStrings["CommerceFulfillment"].ConnectionString;
                // Replaces the public attributes repository on every call.
                DIYPointBankAttributesAccessRepository = new SqlStoredProcedureDataAccess<DIYPointBankAttributes>();

                // Returned as produced, possibly empty; callers treat empty as missing
                // configuration.
                oDIYPointBankAttributes = DIYPointBankAttributesAccessRepository.List(oDIYPointBankAttributesContainer).ToList<DIYPointBankAttributes>();
                return oDIYPointBankAttributes;
            }
            catch
            {
                throw;
            }
        }

        #endregion
        #region PopulateStatus & MapErrorResponse methods
        /// <summary>
        /// Populates the status.
        /// </summary>
        /// <param name="errorMessage">The error message.</param>
        /// <param name="parameters">The parameters.</param>
        /// <param name="populateDetailedMessage">if set to <c>true</c> [populate detailed message].</param>
        /// <returns>Status Object</returns>
        private ServiceStatus PopulateStatus(String errorMessage, Dictionary<String, String> parameters, bool populateDetailedMessage)
        {
            // Stays 0 when the first segment is not an integer.
            int errorCode = 0;
            ServiceStatus objServiceStatus = null;

            try
            {
                objServiceStatus = new ServiceStatus();
                // Always present, so callers find an empty detail list rather than null when
                // details are skipped.
                objServiceStatus.DetailedMessage = new Collection<string>();
                // Expects three pipe segments: numeric code, detail template, status message;
                // fewer than three makes the indexing below throw IndexOutOfRangeException.
                String[] errorArray = errorMessage.Split('|');

                // Split always returns at least one element, so this branch always runs.
                if (errorArray.Length > 0)
                {
                    // Parsed as int, so a code that is non-numeric or outside the int range
                    // becomes 0.
                    objServiceStatus.StatusCode = int.TryParse(errorArray[0], out errorCode) ? errorCode : 0;
                    if (populateDetailedMessage)
                    {
                        // For an input 7|Call {ExternalServiceCallName} failed|Failed with
                        // ExternalServiceCallName mapped to DIYPointBankSOAP, the loop gives Call
                        // {DIYPointBankSOAP} failed, and brace stripping leaves Call
                        // DIYPointBankSOAP failed.
                        String detailedMessage = errorArray[1];
                        // With null or empty parameters the loop does not run, so the template
                        // keeps its braces.
                        if (parameters != null)
                        {
                            foreach (KeyValuePair<String, String> parameter in parameters)
                            {
                                // The key is matched as plain text without braces, so its text is
                                // replaced wherever it appears in the template.
                                detailedMessage = detailedMessage.Replace(String.Format("{0}", parameter.Key), parameter.Value);
                                //remove the curly braces
                                detailedMessage = detailedMessage.Replace("{", "");
                                detailedMessage = detailedMessage.Replace("}", "");
                            }
                        }
                        // One detail line per status.
                        objServiceStatus.DetailedMessage.Add(detailedMessage);
                    }
                    // The third segment becomes the status message whether or not details were
                    // filled.
                    objServiceStatus.StatusMessage = errorArray[2];
                }
            }
            catch
            {
                throw;
            }
            return objServiceStatus;
        }

        /// <summary>
        /// Gets the MARS status from point bank response.
        /// </summary>
        /// <param name="errorCode">The error code.</param>
        /// <param name="publicMessage">The public message.</param>
        /// <returns>Service Status</returns>
        private ServiceStatus GetMarsStatusFromPointBankResponse(int errorCode, string publicMessage)
        {
            ServiceStatus serviceStatus = null;
            try
            {
                // Vendor codes 1 and 2 map to the same status, as do 3 and 7; the vendor's own
                // wording survives only in DisplayMessage.
                switch (errorCode)
                {
                    case 1:  //Account Not Found
                        serviceStatus = PopulateStatus(ErrorFields.PARTICIPANT_ERROR, null, true);
                        serviceStatus.DisplayMessage = publicMessage;
                        break;
                    case 2: //Authentication Failed / Invalid Account Data
                        serviceStatus = PopulateStatus(ErrorFields.PARTICIPANT_ERROR, null, true);
                        serviceStatus.DisplayMessage = publicMessage;
                        break;
                    case 3: //Insufficient Points
                        serviceStatus = PopulateStatus(ErrorFields.PAYMENT_POINTS_ERROR, null, true);
                        serviceStatus.DisplayMessage = publicMessage;
                        break;
                    case 4://OrderNumber Required
                        serviceStatus = PopulateStatus(ErrorFields.ORDER_REQUIRED, null, true);
                        serviceStatus.DisplayMessage = publicMessage;
                        break;
                    case 5://Failover Success
                        // Reached only through the vendor's error flag, so even this mapping
                        // leaves the result without transaction data.
                        serviceStatus = PopulateStatus(ErrorFields.FAILOVER_SUCCESS, null, true);
                        serviceStatus.DisplayMessage = publicMessage;
                        break;
                    case 6://Supplemental Cash Amount Error
                        serviceStatus = PopulateStatus(ErrorFields.PAYMENT_ERROR, null, true);
                        serviceStatus.DisplayMessage = publicMessage;
                        break;
                    case 7://Point Amount Error
                        serviceStatus = PopulateStatus(ErrorFields.PAYMENT_POINTS_ERROR, null, true);
                        serviceStatus.DisplayMessage = publicMessage;
                        break;
                    case 99://Other Sys Error
                        // Code 99 is reported the same way as a transport failure in the invoke
                        // methods.
                        serviceStatus = PopulateStatus(ErrorFields.SUBSYTEM_EXCEPTION, null, true);
                        serviceStatus.DisplayMessage = publicMessage;
                        break;
                    default:
                        // False skips DetailedMessage for unmapped codes, so an unknown code such
                        // as 42 yields an empty detail list with the vendor text as
                        // DisplayMessage.
                        serviceStatus = PopulateStatus(ErrorFields.UNKNOWN_ERROR, null, false);
                        serviceStatus.DisplayMessage = publicMessage;
                        break;
                }
            }
            catch
            {
                throw;
            }
            return serviceStatus;
        }

        /// <summary>
        /// Gets the status code from error message.
        /// </summary>
        /// <param name="errorMessage">The error message.</param>
        /// <returns>Status Code</returns>
        private long GetStatusCodeFromErrorMessage(String errorMessage)
        {
            long statusCode = 0;
            try
            {
                // Null or blank input returns 0.
                if (!String.IsNullOrWhiteSpace(errorMessage))
                {
                    String[] errorArray = errorMessage.Split('|');
                    if (errorArray.Length > 0)
                    {
                        // TryParse leaves 0 for a non-numeric first segment; for 200|text|text the
                        // result is 200.
                        long.TryParse(errorArray[0], out statusCode);
                    }
                }
            }
            catch
            {
                throw;
            }
            return statusCode;
        }
        #endregion

        #region Provider Event

        /// <summary>
        /// Initializes the provider event.
        /// </summary>
        /// <param name="parentEvent">The parent event.</param>
        /// <param name="serviceId">The service id.</param>
        private void InitializeProviderEvent(IEvent parentEvent, string serviceId)
        {
            try
            {
                // Uses marsEvent for the client name and parentEvent for the parent link and
                // transaction id; every caller in this class passes marsEvent for both.
                providerEvent = InitializeEvent(serviceId, marsEvent.ClientName, parentEvent);
                // InitializeEvent always builds an MMSEvent, so this cast does not yield null.
                MMSEvent mmsEvent = providerEvent as MMSEvent;
                // Records the BEGIN state; UpdateProviderEvent later hands the same event over
                // again with END or ERROR.
                EventServiceHelper.CreateEvent(mmsEvent);
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Initializes the event.
        /// </summary>
        /// <param name="serviceId">The service id.</param>
        /// <param name="clientName">The client name.</param>
        /// <param name="parentEvent">The parent event.</param>
        /// <returns>Current Event object</returns>
        private IEvent InitializeEvent(string serviceId, string clientName, IEvent parentEvent)
        {
            IEvent mmsEvent = null;
            try
            {
                // A child event with its own id, under the caller's transaction.
                mmsEvent = new MMSEvent();
                // A parent that is not an MMSEvent leaves ParentEvent null, but TransactionID is
                // still copied from it.
                mmsEvent.ParentEvent = parentEvent as MMSEvent;
                // A new GUID for each vendor call, so repeated calls never share an event id.
                mmsEvent.EventID = Guid.NewGuid();
                mmsEvent.TransactionID = parentEvent.TransactionID;
                // Convert.ToInt32 turns 42 into 42; an empty attribute, which is what a missing
                // service id produces, throws FormatException.
                mmsEvent.ServiceID = Convert.ToInt32(serviceId);
                mmsEvent.ClientName = clientName;
                // Overwritten by each invoke method just before the vendor call.
                mmsEvent.StartDateTime = DateTime.Now;
                mmsEvent.Mode = Mode.BEGIN;
            }
            catch
            {
                throw;
            }
            return mmsEvent;
        }

        /// <summary>
        /// Updates the provider event.
        /// </summary>
        /// <param name="mode">The mode.</param>
        private void UpdateProviderEvent(Mode mode)
        {
            try
            {
                // Reuses the event created by InitializeProviderEvent, so that method must run
                // first in each invoke method.
                providerEvent.EndDateTime = DateTime.Now;
                providerEvent.Mode = mode;

                MMSEvent mmsEvent = providerEvent as MMSEvent;
                // Sent again with the end time and final mode.
                EventServiceHelper.CreateEvent(mmsEvent);
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Gets the point bank attribute value by cd.
        /// </summary>
        /// <param name="attrCd">The attribute cd.</param>
        /// <param name="dIYPointBankAttributes">The DIY point bank attributes.</param>
        /// <returns></returns>
        private string GetPointBankAttributeValueByCd(string attrCd, List<DIYPointBankAttributes> dIYPointBankAttributes)
        {
            // Empty string rather than null when no row matches, so callers test with
            // IsNullOrEmpty or with parse attempts.
            string attrValue = string.Empty;
            try
            {
                // A null attribute list throws here; callers pass the list already checked by the
                // typed overloads.
                foreach (DIYPointBankAttributes objVendorPointBankAttributes in dIYPointBankAttributes)
                {
                    // Exact, case-sensitive name match, and the first row wins: with two
                    // RequestBody_UserName rows the earlier one is used.
                    if (objVendorPointBankAttributes.AttributeName == attrCd)
                    {
                        attrValue = objVendorPointBankAttributes.Value;
                        break;
                    }
                }
            }
            catch
            {
                throw;
            }
            return attrValue;
        }

        /// <summary>
        /// Get point bank attribute value by code
        /// </summary>
        /// <param name="attrCd"></param>
        /// <param name="dIYPointBankAttributes"></param>
        /// <param name="attrValues"></param>
        private void GetPointBankAttributeValueByCd(string attrCd, List<DIYPointBankAttributes> dIYPointBankAttributes, out string[] attrValues)
        {
            try
            {
                // Gathers every matching value in list order, so repeated attributes such as
                // RequestHeader keep their stored order; no match gives an empty array, not null.
                List<string> list = new List<string>();
                foreach (DIYPointBankAttributes objVendorPointBankAttributes in dIYPointBankAttributes)
                {
                    if (objVendorPointBankAttributes.AttributeName == attrCd)
                    {
                        list.Add(objVendorPointBankAttributes.Value);
                    }
                }
                attrValues = list.ToArray();
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Builds the web service client.
        /// </summary>
        /// <param name="dIYPointBank">The DIY point bank.</param>
        /// <param name="dIYPointBankAttributes">The DIY point bank attributes.</param>
        /// <returns>PointBankClient</returns>
        private PointBankClient BuildWebServiceClient(DIYPointBank dIYPointBank, List<DIYPointBankAttributes> dIYPointBankAttributes)
        {
            PointBankClient client = null;
            bool isSecureHttp = false;
            try
            {
                // Convert.ToBoolean accepts true or false in any case; a missing attribute gives
                // an empty string, which throws FormatException and, inside the invoke methods,
                // becomes SUBSYTEM_EXCEPTION.
                isSecureHttp = Convert.ToBoolean(GetPointBankAttributeValueByCd("IsSecureHttp", dIYPointBankAttributes));

                // PointBankAddress comes from the bank row; an invalid URI throws here.
                EndpointAddress endpoint = new EndpointAddress(dIYPointBank.PointBankAddress);
                BasicHttpBinding binding;

                if (isSecureHttp)
                {
                    // Transport security needs an https address.
                    binding = new BasicHttpBinding(BasicHttpSecurityMode.Transport);
                }
                else
                {
                    // The default binding sends unencrypted HTTP.
                    binding = new BasicHttpBinding();
                }

                //Check if certificate is required
                if (dIYPointBank.CertificateRequired)
                {
                    // Sets the client credential type whether or not transport security was chosen
                    // above.
                    binding.Security.Transport.ClientCredentialType = HttpClientCredentialType.Certificate;
                }

                client = new PointBankClient(binding, endpoint);

                if (dIYPointBank.CertificateRequired)
                {
                    X509Store store;
                    // Only the exact value CurrentUser selects the current user's store; anything
                    // else, including an absent setting, selects LocalMachine.
                    if (ConfigurationManager.AppSettings["X509StoreLocation"] == "CurrentUser")
                    {
                        // This constructor opens the personal (My) store of the chosen location.
                        store = new X509Store(StoreLocation.CurrentUser);
                    }
                    else
                    {
                        store = new X509Store(StoreLocation.LocalMachine);
                    }
                    X509Certificate2 certificate = null;
                    store.Open(OpenFlags.ReadOnly);
                    // FindBySubjectName matches on a substring of the subject, and validOnly true
                    // leaves out certificates that fail validation.
                    X509Certificate2Collection certificates =
                        store.Certificates.Find(X509FindType.FindBySubjectName, GetPointBankAttributeValueByCd("Cert_SubjectName", dIYPointBankAttributes), true);
                    if (certificates.Count > 0)
                    {
                        // The first match is taken when several certificates match.
                        certificate = certificates[0];
                    }

                    // With no match the certificate stays null and the vendor call proceeds
                    // without one.
                    client.ClientCredentials.ClientCertificate.Certificate = certificate;
                }
            }
            catch
            {
                throw;
            }
            return client;
        }

        /// <summary>
        /// Blanks configured XML elements in a serialized request before it is logged.
        /// SensitiveInfo in appSettings holds rules separated by semicolons, each
        /// namespace|path|depth|action, and each rule picks elements by XPath and by nesting depth.
        /// </summary>
        private string MaskSensitiveInfo(string message)
        {
            string sensitiveInfo = string.Empty,
                _sensitiveNodeName = string.Empty,
                nodeNamespace = string.Empty,
                depth = string.Empty, nodeAction = string.Empty,
                strMaskedXml = string.Empty;

            string[] _sensitivenode = null;
            string[] sensitiveValues = null;
            XElement xmlMessage;

            try
            {
                if (!String.IsNullOrWhiteSpace(message))
                {
                    try
                    {
                        // Copies the parsed root into a parentless element that is then edited;
                        // text that is not well-formed XML is returned unmasked.
                        xmlMessage = new XElement(XElement.Parse(message));
                    }
                    catch { return message; }
                    // A reader over the same text is created only to supply its NameTable to the
                    // namespace manager; it is never advanced.
                    XmlReader xmlread = XmlReader.Create(new StringReader(message)); // Read the message in then xml readead variable
                    // Read from configuration on every call; with no key the message is returned
                    // unchanged.
                    if (ConfigurationManager.AppSettings["SensitiveInfo"] != null)
                    {
                        sensitiveInfo = ConfigurationManager.AppSettings["SensitiveInfo"];
                    }
                    if (!string.IsNullOrWhiteSpace(sensitiveInfo) && xmlread != null)
                    {
                        //Created for Node Namespaces
                        XmlNameTable xmlnt = xmlread.NameTable;
                        // One manager serves all rules; the prefix a is rebound for each
                        // namespaced rule.
                        XmlNamespaceManager xnm = new XmlNamespaceManager(xmlnt);

                        // Split never returns null, so these two checks always pass.
                        if ((_sensitivenode = sensitiveInfo.Split(';')) != null)
                        {
                            if (_sensitivenode != null && _sensitivenode.Length > 0)
                            {

                                foreach (var item in _sensitivenode)
                                {
                                    sensitiveValues = item.Split('|');

                                    // Rules with fewer than four parts are skipped without notice.
                                    if (sensitiveValues != null && sensitiveValues.Length > 3)
                                    {
                                        nodeNamespace = sensitiveValues[0];
                                        _sensitiveNodeName = sensitiveValues[1]; //if no Node Namespace then pass only Node name.
                                        depth = sensitiveValues[2];
                                        nodeAction = sensitiveValues[3];

                                        #region Read Node based on the depth (like 5, 6, 7 etc.,)
                                        // A depth that does not parse as an integer skips the
                                        // rule.
                                        if (Int32.TryParse(depth, out int unitDepth))
                                        {
                                            IEnumerable<XElement> sensitiveData;

                                            if (!string.IsNullOrEmpty(nodeNamespace))
                                            {
                                                // Binds a to the rule's namespace, then every slash
                                                // in the path gets the prefix: with namespace N and
                                                // path authenticate/password the query becomes
                                                // //a:authenticate/a:password, which matches at any
                                                // level.
                                                xnm.AddNamespace("a", nodeNamespace);
                                                _sensitiveNodeName = _sensitiveNodeName.Replace("/", "/a:");
                                                sensitiveData = xmlMessage.XPathSelectElements("//a:" + _sensitiveNodeName, xnm);
                                            }
                                            else
                                            {
                                                // Without a namespace the path is taken relative to
                                                // the root element, not with //:
                                                // authenticate/password finds password only under a
                                                // direct child named authenticate.
                                                sensitiveData = xmlMessage.XPathSelectElements(_sensitiveNodeName, xnm);
                                            }

                                            if (sensitiveData != null)
                                            {
                                                // Only matches whose AncestorsAndSelf count equals
                                                // the depth are cleared; the count includes the
                                                // element itself and the root, so password under
                                                // authenticate under the root has depth 3.
                                                foreach (XElement xe in from xe in sensitiveData where xe.AncestorsAndSelf().Count().Equals(unitDepth) select xe)
                                                {
                                                    // CLEAR, matched exactly, is the only action acted
                                                    // on; any other action text leaves the element
                                                    // untouched.
                                                    if (xe != null && nodeAction == "CLEAR")
                                                    {
                                                        Clear(xe);
                                                    }
                                                }
                                            }
                                        }
                                        #endregion
                                    }
                                }
                                // Serialized once after all rules; XElement.ToString indents, so
                                // layout can differ from the input.
                                strMaskedXml = xmlMessage.ToString();
                            }
                        }
                    }
                    else
                    {
                        // No rules configured: the original text is logged.
                        strMaskedXml = message;
                    }
                }
            }
            catch
            {
            }

            // Empty for null or blank input, the original text when parsing fails or no rules
            // exist, otherwise the masked XML; an exception inside is swallowed and whatever was
            // built so far, usually empty, is returned.
            return strMaskedXml;
        }

        /// <summary>
        /// Empties the element's content but keeps the element and its attributes, so the log still
        /// shows which field was present.
        /// </summary>
        private void Clear(XElement node)
        {
            if (node != null)
                node.Value = string.Empty;
        }

        /// <summary>
        /// Serialize an object
        /// </summary>
        /// <param name="objToSerialize">The object to serialize</param>
        /// <returns>string</returns>
        private static string SerializeObject(object objToSerialize)
        {
            // Returns an empty string for null input, which MaskSensitiveInfo also passes through
            // as empty.
            XmlSerializer serialObj = null;
            StringWriter stringWriter = null;
            XmlSerializerNamespaces xmlNs = null;
            string strResult = string.Empty;
            try
            {
                if (objToSerialize != null)
                {
                    // Built from the runtime type, so derived request types serialize with their
                    // own members.
                    serialObj = new XmlSerializer(objToSerialize.GetType());
                    xmlNs = new XmlSerializerNamespaces();
                    // An empty prefix and namespace pair keeps XmlSerializer from adding the
                    // default xsi and xsd declarations to the root.
                    xmlNs.Add("", "");
                    stringWriter = new StringWriter();
                    serialObj.Serialize(stringWriter, objToSerialize, xmlNs);
                    strResult = stringWriter.ToString();
                    // StringWriter output starts with an XML declaration; taking what follows the
                    // first ?> and trimming line breaks leaves the root element for
                    // MaskSensitiveInfo to parse.
                    strResult = strResult.Substring(strResult.IndexOf("?>") + 2).TrimStart('\r', '\n');
                }
            }
            catch
            {
                throw;
            }
            return strResult;
        }
        #endregion

        #region Destructors
        /// <summary>
        /// Runs Dispose(false) when the object is finalized without an explicit Dispose.
        /// </summary>
        ~DIYPointBankSOAPService()
        {
            Dispose(false);
        }

        public void Dispose()
        {
            Dispose(true);
            // Skips the finalizer once Dispose has run.
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposeManagedResources)
        {
            // Repeated calls find the flag set and change nothing; the class holds no resources to
            // release.
            if (!this.disposed)
                disposed = true;
        }
        #endregion

        /// <summary>
        /// Gets the demographics for participant.
        /// </summary>
        /// <param name="searchOptions">Participant identity container.</param>
        /// <param name="appData">The application data.</param>
        /// <param name="iEvent">The event . </param>
        /// <returns>DemographicsSearchResult</returns>
        public DemographicsSearchResult Demographics(ParticipantIdentity searchOptions, ApplicationData appData, IEvent iEvent)
        {
            // Stays null until the status is built.
            DemographicsSearchResult oDemographicsSearchResult = null;
            try
            {
                // Stored so the INFO log entry below is attached to the caller's event.
                marsEvent = iEvent;

                // No bank lookup, validation or vendor call; the identity and appData are not
                // read.
                oDemographicsSearchResult = new DemographicsSearchResult();

                //Populate the Status as Not Implemented
                oDemographicsSearchResult.status = PopulateStatus(ErrorFields.NOT_IMPLEMENTED, null, true);
                // Logged at INFO because NOT_IMPLEMENTED is the expected answer here, not an
                // error.
                EventServiceHelper.MakeLogEntry("DemographicsResponse", marsEvent, AppDomain.CurrentDomain.FriendlyName, oDemographicsSearchResult, Obvifen.MMS.Entities.Performance.Severity.INFO);
            }
            catch
            {
                throw;
            }
            return oDemographicsSearchResult;
        }

        /// <summary>
        /// Issues the points.
        /// </summary>
        /// <param name="searchOptions">IssuePointsSearchOptions.</param>
        /// <param name="appData">The application data.</param>
        /// <param name="iEvent">The event . </param>
        /// <returns>IssuePointsSearchResult</returns>
        public IssuePointsSearchResult IssuePoints(IssuePointsSearchOptions searchOptions, ApplicationData appData, IEvent iEvent)
        {
            // Stays null until the status is built.
            IssuePointsSearchResult oIssuePointsSearchResult = null;
            try
            {
                // Stored for the log entry that follows.
                marsEvent = iEvent;

                // Points are never issued through this bank; options and appData are ignored.
                oIssuePointsSearchResult = new IssuePointsSearchResult();

                //Populate the Status as Not Implemented
                oIssuePointsSearchResult.status = PopulateStatus(ErrorFields.NOT_IMPLEMENTED, null, true);
                // The result, carrying only NOT_IMPLEMENTED, is logged at INFO.
                EventServiceHelper.MakeLogEntry("IssuePointsResponse", marsEvent, AppDomain.CurrentDomain.FriendlyName, oIssuePointsSearchResult, Obvifen.MMS.Entities.Performance.Severity.INFO);
            }
            catch
            {
                throw;
            }
            return oIssuePointsSearchResult;
        }

        /// <summary>
        /// Reverses the points.
        /// </summary>
        /// <param name="searchOptions">ReversePointsSearchOptions.</param>
        /// <param name="appData">The application data.</param>
        /// <param name="iEvent">The event . </param>
        /// <returns>ReversePointsSearchResult</returns>
        public ReversePointsSearchResult ReversePoints(ReversePointsSearchOptions searchOptions, ApplicationData appData, IEvent iEvent)
        {
            // Stays null until the status is built.
            ReversePointsSearchResult oReversePointsSearchResult = null;
            try
            {
                // Stored for the log entry that follows.
                marsEvent = iEvent;

                // Reversals are not sent to the vendor; options and appData are ignored.
                oReversePointsSearchResult = new ReversePointsSearchResult();

                //Populate the Status as Not Implemented
                oReversePointsSearchResult.status = PopulateStatus(ErrorFields.NOT_IMPLEMENTED, null, true);
                // Logged at INFO with the NOT_IMPLEMENTED result.
                EventServiceHelper.MakeLogEntry("ReversePointsResponse", marsEvent, AppDomain.CurrentDomain.FriendlyName, oReversePointsSearchResult, Obvifen.MMS.Entities.Performance.Severity.INFO);
            }
            catch
            {
                throw;
            }
            return oReversePointsSearchResult;
        }

        /// <summary>
        /// Holds the points.
        /// </summary>
        /// <param name="searchOptions">HoldPointsSearchOptions.</param>
        /// <param name="appData">The application data.</param>
        /// <param name="iEvent">The event . </param>
        /// <returns>HoldPointsSearchResult</returns>
        public HoldPointsSearchResult HoldPoints(HoldPointsSearchOptions searchOptions, ApplicationData appData, IEvent iEvent)
        {
            // Stays null until the status is built.
            HoldPointsSearchResult oHoldPointsSearchResult = null;
            try
            {
                // Stored for the log entry that follows.
                marsEvent = iEvent;

                // No points are held; options and appData are ignored.
                oHoldPointsSearchResult = new HoldPointsSearchResult();

                //Populate the Status as Not Implemented
                oHoldPointsSearchResult.status = PopulateStatus(ErrorFields.NOT_IMPLEMENTED, null, true);
                // Logged at INFO with the NOT_IMPLEMENTED result.
                EventServiceHelper.MakeLogEntry("HoldPointsResponse", marsEvent, AppDomain.CurrentDomain.FriendlyName, oHoldPointsSearchResult, Obvifen.MMS.Entities.Performance.Severity.INFO);
            }
            catch
            {
                throw;
            }
            return oHoldPointsSearchResult;
        }

        /// <summary>
        /// Gets the transaction history.
        /// </summary>
        /// <param name="searchOptions">TransactionHistory.</param>
        /// <param name="appData">The application data.</param>
        /// <param name="iEvent">The event . </param>
        /// <returns>TransactionSearchResult</returns>
        public TransactionSearchResult TransactionHistory(Obvifen.MMS.Entities.PointsBank.TransactionHistory searchOptions, ApplicationData appData, IEvent iEvent)
        {
            // Stays null until the status is built.
            TransactionSearchResult oTransactionSearchResult = null;
            try
            {
                // Stored for the log entry that follows.
                marsEvent = iEvent;

                // No history is fetched; the result carries only the status.
                oTransactionSearchResult = new TransactionSearchResult();

                //Populate the Status as Not Implemented
                oTransactionSearchResult.status = PopulateStatus(ErrorFields.NOT_IMPLEMENTED, null, true);
                // Logged at INFO with the NOT_IMPLEMENTED result.
                EventServiceHelper.MakeLogEntry("TransactionHistoryResponse", marsEvent, AppDomain.CurrentDomain.FriendlyName, oTransactionSearchResult, Obvifen.MMS.Entities.Performance.Severity.INFO);
            }
            catch
            {
                throw;
            }
            return oTransactionSearchResult;
        }

        /// <summary>
        /// Checks the service status.
        /// </summary>
        /// <param name="searchOptions">ServiceStatusCheckSearchOptions.</param>
        /// <param name="appData">The application data.</param>
        /// <param name="iEvent">The event . </param>
        /// <returns>ServiceStausSearchResult</returns>
        public ServiceStausSearchResult ServiceStatusCheck(ServiceStatusCheckSearchOptions searchOptions, ApplicationData appData, IEvent iEvent)
        {
            // Stays null until the status is built.
            ServiceStausSearchResult oServiceStausSearchResult = null;
            try
            {
                // Stored for the log entry that follows.
                marsEvent = iEvent;

                // The vendor is not contacted, so this result says nothing about the point bank's
                // availability.
                oServiceStausSearchResult = new ServiceStausSearchResult();

                //Populate the Status as Not Implemented
                oServiceStausSearchResult.status = PopulateStatus(ErrorFields.NOT_IMPLEMENTED, null, true);
                // Logged at INFO with the NOT_IMPLEMENTED result.
                EventServiceHelper.MakeLogEntry("ServiceStatusCheckResponse", marsEvent, AppDomain.CurrentDomain.FriendlyName, oServiceStausSearchResult, Obvifen.MMS.Entities.Performance.Severity.INFO);
            }
            catch
            {
                throw;
            }
            return oServiceStausSearchResult;
        }
    }
}
