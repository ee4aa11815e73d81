/*
 * Maps an error level to a localized message from the ResxErrors resources through one shared
 * ErrorManager, reached via Instance and then Message(level). MessageException carries such text,
 * with an optional causing exception.
 */
using Galrivan.RWCybleTool.Utils.Resources;
using System;

namespace Galrivan.RWCybleTool.Utils.Exceptions
{
    public class ErrorManager : IErrorManager
    {
        #region -- Data members

        /// <summary>
        /// Backing field for Instance. It stays null until Instance is first read and then keeps
        /// that object.
        /// </summary>
        static ErrorManager instance;

        /// <summary>
        /// Gets the error manager instance
        /// </summary>
        public static ErrorManager Instance
        {
            // The ?? assignment creates the manager on the first read only, so later reads return
            // that same object.
            get { return instance ?? (instance = new ErrorManager()); }
        }

        #endregion

        #region -- Methods

        /// <summary>
        /// Retrieve the error message depending on the error level.
        /// </summary>
        /// <param name="level">Error Level.</param>
        /// <returns>Associated error message.</returns>
        public string Message(ErrorLevel level)
        {
            string message;

            // Each named level picks one resource string. For example, ErrorLevel.Frame yields
            // ResxErrors.ErrTreatmentFrame.
            switch (level)
            {
                case ErrorLevel.Communication:
                    {
                        message = ResxErrors.ErrCommunication;
                        break;
                    }
                case ErrorLevel.Frame:
                    {
                        message = ResxErrors.ErrTreatmentFrame;
                        break;
                    }

                case ErrorLevel.Request:
                    {
                        message = ResxErrors.ErrCybleRequest;
                        break;
                    }
                case ErrorLevel.Configuration:
                {
                    message = ResxErrors.ErrConfiguration;
                    break;
                }
                case ErrorLevel.Internal:
                {
                    message = ResxErrors.ErrInternal;
                    break;
                }
                case ErrorLevel.NoKey:
                {
                    message = ResxErrors.KeyUnknown;
                    break;
                }

                // Any other value, such as a cast like (ErrorLevel)99, gets ErrUnknown, so message
                // is always assigned before the return.
                default:
                    {
                        message = ResxErrors.ErrUnknown;
                        break;
                    }
            }
            return message;
        }

        #endregion
    }

    public class MessageException : Exception
    {
        public MessageException(string msg) : base(msg)
        {
        }

        /// <summary>
        /// Passes ex to the base Exception, which exposes it as InnerException.
        /// </summary>
        public MessageException(string msg, Exception ex) : base(msg, ex)
        {
        }
    }
}
