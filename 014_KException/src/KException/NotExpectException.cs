/*
 * Exception that can stand in for another when rethrown: once built around an exception, its
 * message, stack trace, source, data and help link are read from, and written to, that wrapped
 * one.
 */
using System;
using System.Collections;

namespace Kingdee.ECP.KException
{
    /// <summary>
    /// 一般异常，可以通过它二次抛出异常
    /// </summary>
    public class NotExpectException : Exception
    {
        /// <summary>
        /// Flag for callers; nothing in this class reads it.
        /// </summary>
        public bool IsLogException { get; set; }

        /// <summary>
        /// Null after the parameterless constructor or a null argument, and every override then
        /// falls back to the plain Exception values.
        /// </summary>
        private Exception _innerEx { get; set;}

        public override IDictionary Data
        {
            get
            {
                return _innerEx != null ? _innerEx.Data : base.Data;                
            }
        }
        public override string HelpLink
        {
            get
            {
                return _innerEx != null ? _innerEx.HelpLink : base.HelpLink;
            }
            set
            {
                if (_innerEx != null)
                    _innerEx.HelpLink = value;
                else
                    base.HelpLink = value;
            }
        }

        public override string Message
        {
            get
            {
                return _innerEx != null ? _innerEx.Message : base.Message;
            }
        }

        public override string Source
        {
            get
            {
                return _innerEx != null ? _innerEx.Source : base.Source;
            }
            set
            {
                if (_innerEx != null)
                    _innerEx.Source = value;
                else
                    base.Source = value;
            }
        }

        /// <summary>
        /// Rethrowing this still reports the wrapped exception's original stack, not where this one
        /// was thrown.
        /// </summary>
        public override string StackTrace
        {
            get
            {
                return _innerEx != null ? _innerEx.StackTrace : base.StackTrace;
            }
        }

        public NotExpectException() : base()
        {
        }

        /// <summary>
        /// The base is built with no message or inner exception, so InnerException stays null and
        /// the wrapped one is reached only through these overrides.
        /// </summary>
        public NotExpectException(Exception ex)
        {
            _innerEx = ex;            
        }
    }
}
