/*
 * Extension methods that send log text to a ServerLogService under a category, optionally tagged
 * with a data provider's name. Every overload ends in Append. Append does nothing for a null log
 * and swallows any exception thrown while appending, including one from an event handler, so a
 * failing subscriber does not reach the caller.
 */
using System;

namespace JalvaRel.Vibration.Data
{
    public static class LogHelper
    {
        public static void Append(this ServerLogService log, ServerLogServiceCategory category, string message, string provider = null)
        {
            try
            {
                if (log == null) return; 
                log.AppendMessage(category, message, provider);
            }
            catch
            {
            }
        }


        public static void Info(this ServerLogService log, string message)
        {
            log.Append(ServerLogServiceCategory.Info, message);
        }

        public static void Warning(this ServerLogService log, string message)
        {
            log.Append(ServerLogServiceCategory.Warning, message);
        }

        public static void Error(this ServerLogService log, string message)
        {
            log.Append(ServerLogServiceCategory.Error, message);
        }

        /// <summary>
        /// A null exception yields a null message rather than an error.
        /// </summary>
        public static void Error(this ServerLogService log, Exception exc)
        {
            log.Append(ServerLogServiceCategory.Error, exc?.ToString());
        }

        /// <summary>
        /// The provider's Name is read before Append runs and fills the event's Provider field,
        /// which ServerLogServiceEventArgs.ToString prints in parentheses.
        /// </summary>
        public static void Info(this IDataProvider provider, ServerLogService log, string message)
        {
            log.Append(ServerLogServiceCategory.Info, message, provider.Name);
        }

        public static void Warning(this IDataProvider provider, ServerLogService log, string message)
        {
            log.Append(ServerLogServiceCategory.Warning, message, provider.Name);
        }

        public static void Error(this IDataProvider provider, ServerLogService log, string message)
        {
            log.Append(ServerLogServiceCategory.Error, message, provider.Name);
        }

        public static void Error(this IDataProvider provider, ServerLogService log, Exception exc)
        {
            log.Append(ServerLogServiceCategory.Error, exc?.ToString(), provider.Name);
        }
    }
}
