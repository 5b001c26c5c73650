/*
 * Stores an error code and group together through SetError, but only the code can be read back.
 */
namespace iPrint.Net
{
    public class MyError
    {
        int _errorGroup;
        int _errorCode;

        internal int ErrorCode { get { return _errorCode; } }

        internal void SetError(int errorCode, int errorGroup = 0)
        {
            _errorCode = errorCode;
            _errorGroup = errorGroup;
        }
    }
}
