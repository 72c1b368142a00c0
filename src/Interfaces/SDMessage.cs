/*
 * Error reporting types. SDMessage carries a numeric code and text. NsfException adds a code, 101
 * unless changed, and an optional recommendation, and converts implicitly to SDMessage.
 */
using System;

namespace SnapDrive.Nsf.Interfaces
{
    public enum SDErrorCode
    {
        FailedConnectControllerOperationError = 103
    }

    public class SDMessage
    {
        public int SDError
        {
            get;
            set;
        }

        public string Message
        {
            get;
            set;
        }
    }

    public class NsfException : Exception
    {
        private const int NsfErrorCode = 101;

        public NsfException(string message) : base(message)
        {
            ErrorCode = NsfErrorCode;
        }

        /// <summary>
        /// Chains to the single-argument constructor, so ErrorCode is 101 here as well.
        /// </summary>
        public NsfException(string message, string recommendation) : this(message)
        {
            Recommendation = recommendation;
        }

        public int ErrorCode
        {
            get;
            set;
        }

        public string Recommendation
        {
            get;
            set;
        }

        /// <summary>
        /// A recommendation, when present, is appended on a new line: message "X" with
        /// recommendation "Y" gives "X", a newline, then "Y". A null or empty recommendation leaves
        /// the message unchanged.
        /// </summary>
        public static implicit operator SDMessage(NsfException exception)
        {
            SDMessage message = new SDMessage();
            message.SDError = exception.ErrorCode;
            message.Message = string.IsNullOrEmpty(exception.Recommendation) ? exception.Message : exception.Message + Environment.NewLine + exception.Recommendation;
            return message;
        }

        /// <summary>
        /// The stack trace, when requested, goes on the next line. An exception that was never
        /// thrown has a null StackTrace, so the result is the message followed by a newline.
        /// </summary>
        public static string GetErrorDescription(Exception exception, bool withStackTrace)
        {
            return withStackTrace ? exception.Message + Environment.NewLine + exception.StackTrace : exception.Message;
        }
    }
}
