/*
 * Exception that carries user-facing reply text. The format overloads run string.Format on the
 * message, so ChatResponses templates with {0}-style slots can be filled from args.
 */
using System;

namespace ZenleNo.Helpers
{
    public class BotException : Exception
    {
        public BotException()
        {
        }

        public BotException(string message) : base(message)
        {

        }

        /// <summary>
        /// string.Format throws FormatException if the format names a slot beyond args, e.g. {2}
        /// with only two values.
        /// </summary>
        public BotException(string format, params object[] args) : base(string.Format(format, args))
        {

        }

        public BotException(string message, Exception innerException) : base(message, innerException)
        {

        }

        public BotException(string format, Exception innerException, params object[] args) : base(string.Format(format, args), innerException)
        {

        }
    }
}
