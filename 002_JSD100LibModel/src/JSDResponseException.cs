using System;

namespace JSD100Lib.Model {
    /// <summary>
    /// Raised when the device's reply is invalid or unexpected. It derives directly from Exception
    /// and is unrelated to JSDIOException, so a handler for one never catches the other.
    /// </summary>
    public class JSDResponseException : Exception {
        #region Construction

        /// <summary>
        /// Default constructor.
        /// </summary>
        public JSDResponseException() {

        }

        /// <summary>
        /// Constructor with message.
        /// </summary>
        /// <param name="message">Message.</param>
        public JSDResponseException(string message) : base(message) {

        }

        /// <summary>
        /// Constructor with message and inner exception information.
        /// </summary>
        /// <param name="message">Message.</param>
        /// <param name="innerException">Inner exception information.</param>
        public JSDResponseException(string message, Exception innerException) : base(message, innerException) {

        }

        #endregion Construction
    }
}
