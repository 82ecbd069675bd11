using System;

namespace JSD100Lib.Model {
    /// <summary>
    /// Signals a failed exchange with the device. It derives from Exception, not
    /// System.IO.IOException, so handlers catching IOException will not catch this type.
    /// </summary>
    public class JSDIOException : Exception {
        #region Construction

        /// <summary>
        /// Default constructor.
        /// </summary>
        public JSDIOException() {

        }

        /// <summary>
        /// Constructor with message.
        /// </summary>
        /// <param name="message">Message.</param>
        public JSDIOException(string message) : base(message) {

        }

        /// <summary>
        /// Constructor with message and inner exception information.
        /// </summary>
        /// <param name="message">Message.</param>
        /// <param name="innerException">Inner exception information.</param>
        public JSDIOException(string message, Exception innerException) : base(message, innerException) {

        }

        #endregion Construction
    }
}
