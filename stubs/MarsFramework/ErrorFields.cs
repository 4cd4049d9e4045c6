// Stand-in for the MARS host framework: its status messages, each "code|detailed message|status message".
namespace MarsFramework
{
    public static class ErrorFields
    {
        public const string SUCCESS = "1000|Request processed successfully|SUCCESS";
        public const string FAILOVER_SUCCESS = "1001|Request processed by the failover system|FAILOVER_SUCCESS";
        public const string PROCESS_FAILURE = "2000|Error {ErrorCode} in {ExternalServiceCallName}: {ErrorDescription}|PROCESS_FAILURE";
        public const string PARTICIPANT_ERROR = "2001|Participant account missing, not found or not valid|PARTICIPANT_ERROR";
        public const string INVALID_DATA_TYPE = "2002|Invalid data type for {RequiredFieldName}|INVALID_DATA_TYPE";
        public const string ORDER_REQUIRED = "2003|Order number is required|ORDER_REQUIRED";
        public const string PAYMENT_POINTS_ERROR = "2004|Point amount not valid or not available|PAYMENT_POINTS_ERROR";
        public const string PAYMENT_ERROR = "2005|Payment amount not valid|PAYMENT_ERROR";
        public const string TIMEOUT = "3000|The external service did not answer in time|TIMEOUT";
        public const string SUBSYTEM_EXCEPTION = "3001|The external service failed or could not be reached|SUBSYTEM_EXCEPTION";
        public const string UNKNOWN_ERROR = "3002|Unknown error|UNKNOWN_ERROR";
        public const string NOT_IMPLEMENTED = "4000|Operation not implemented by this provider|NOT_IMPLEMENTED";
    }
}
