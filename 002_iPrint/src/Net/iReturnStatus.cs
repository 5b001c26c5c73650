/*
 * Carries the outcome of a network call as a coarse Result, a detailed Status and an optional
 * MyError holding a numeric code. SetStatus keeps Result in step with Status and records positive
 * error codes, mapping the IPP not-authorized code to its own status.
 */
using iPrint.Net.Ipp;

namespace iPrint.Net
{
    public class iReturnStatus
    {
        public iResult Result;
        public iStatus Status;
        public MyError error;

        internal IppStatusCode IPPStatusCode
        {
            get
            {
                // Reads the stored code back as an IppStatusCode, or returns STATUS_UNKNOWN when
                // no error was recorded.
                if (error != null)
                {
                    return (IppStatusCode)error.ErrorCode;
                }
                return IppStatusCode.STATUS_UNKNOWN;
            }
        }

        /// <summary>
        /// Looks at Status alone, not at Result.
        /// </summary>
        public bool IsSuccess { get { return Status == Net.iStatus.Success; } }

        public iReturnStatus()
        {
            Result = Net.iResult.N_SUCCESS;
            Status = Net.iStatus.Success;
            error = null;
        }
        public static iReturnStatus SuccessStatus()
        {
            iReturnStatus returnStatus = new iReturnStatus()
            {
                Result = iResult.N_SUCCESS,
                Status = iStatus.Success,
            };
            return returnStatus;
        }

        public static iReturnStatus ErrorStatus()
        {
            iReturnStatus returnStatus = new iReturnStatus()
            {
                Result = iResult.N_FAILURE,
                Status = iStatus.Failure,
            };
            return returnStatus;
        }

        public void SetStatus(iStatus status, int errorCode = 0)
        {
            Status = status;

            if (Status == iStatus.Success)
            {
                Result = iResult.N_SUCCESS;
                error = null;
            }
            else
            {
                Result = iResult.N_FAILURE;
            }

            if (errorCode > 0)
            {
                // This override runs after Result was chosen, so passing Success together with
                // this code leaves Result at N_SUCCESS.
                if (errorCode == (int)IppStatusCode.CLIENT_ERROR_NOT_AUTHORIZED)
                {
                    Status = iStatus.IPPClientNotAuthorized;
                }
                SetError(errorCode);
            }
        }

        internal void SetError(int errorCode)
        {
            // MyError is created on first use, and later calls update the existing instance.
            if (error == null && errorCode > 0)
            {
                error = new MyError();
            }

            error.SetError(errorCode);
        }
    }
}
