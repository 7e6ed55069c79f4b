/*
 * Exception type that the parser's public methods throw for every failure. A failure of any other
 * type is kept as its inner exception, and the serialization constructor follows the standard
 * Exception pattern.
 */
using System;
using System.Runtime.Serialization;

namespace ZenbeFen.WinForms.Configuration
{
    [Serializable]
    public class CConfigurationException : Exception
    {
        #region Public constructors

        public CConfigurationException(string strMessage)
            : base(strMessage)
        {
        }

        public CConfigurationException(string strMessage, Exception pInnerException)
            : base(strMessage, pInnerException)
        {
        }

        protected CConfigurationException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }

        #endregion
    }
}
