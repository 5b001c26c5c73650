/*
 * Status values shared by every layer: eStatus names the specific outcome, and eResult only tells
 * success from failure. ResultStatus keeps the two in step through SetStatus, and IsSuccess looks
 * only at Status.
 */
namespace WinClientLogin.Common
{
    public enum eResult
    {
        /// <summary>
        /// All success type results are represented by N_SUCCESS
        /// </summary>
        N_SUCCESS = 0x0,

        /// <summary>
        /// All non-success type results are represented by N_FAILURE
        /// </summary>
        N_FAILURE = -1
    }

    public enum eStatus
    {
        Default = -1,
        Success = 0x0,
        ConnectionTimedOut = 0x1,
        CertificateError = 0x2,
        AuthenticationFailed = 0x3,
        Failure = 0x4,
        InvalidURI = 0x5,
        EmptyHostAddress = 0x6,
        NoInternetConnectionAvailable = 0x7,
        ServerNotFound = 0x8,
        IncompatibleServer = 0x9,
        ServerAlreadyConfigured = 0xA,
        UserCancelled = 0xB,
        ServiceUnavailable = 0xC,
        ResponseParseError = 0xD,
        JsonParseError = 0xE,
        ServerNotConfigured = 0xF,
    }

    /// <summary>
    ///     Contains result information about the operation, whether its success or failure.
    /// </summary>
    public class ResultStatus
    {
        /// <summary>
        /// Assigning Result or Status directly skips SetStatus, so set them together, as the two
        /// factory methods do.
        /// </summary>
        public eResult Result;

        public eStatus Status;

        public bool IsSuccess
        {
            get { return Status == eStatus.Success; }
        }

        /// <summary>
        /// The default constructor starts at success; ErrorStatus gives a value that reads as
        /// failed until something sets it otherwise.
        /// </summary>
        public ResultStatus()
        {
            this.Result = eResult.N_SUCCESS;
            this.Status = eStatus.Success;
        }

        public static ResultStatus SuccessStatus()
        {
            return new ResultStatus() { Result = eResult.N_SUCCESS, Status = eStatus.Success };
        }

        public static ResultStatus ErrorStatus()
        {
            return new ResultStatus() { Result = eResult.N_FAILURE, Status = eStatus.Failure };
        }

        /// <summary>
        /// Any status other than Success, Default included, sets Result to N_FAILURE; for example
        /// SetStatus(JsonParseError) gives N_FAILURE.
        /// </summary>
        public void SetStatus(eStatus status)
        {
            this.Status = status;
            if (Status == eStatus.Success)
            {
                this.Result = eResult.N_SUCCESS;
            }
            else
            {
                this.Result = eResult.N_FAILURE;
            }

        }

        public eStatus GetStatus()
        {
            return this.Status;
        }
    }
}
