/*
 * Publishes log entries as events. AppendMessage stamps the text with the local time, category and
 * provider, then raises Message synchronously on the calling thread. With no subscribers the entry
 * is simply dropped.
 */
using System;

namespace JalvaRel.Vibration.Data
{
    public class ServerLogService
    {

        /// <summary>
        /// Появилось новое сообщение в логе.
        /// </summary>
        public event ServerLogServiceEventHandler Message;

        /// <summary>
        /// Вызывает событие <see cref="Message"/>.
        /// </summary>
        protected virtual void OnMessage(ServerLogServiceEventArgs message)
        {
            Message?.Invoke(this, message);
        }

        public void AppendMessage(ServerLogServiceCategory category, string message, string provider)
        {
            // The time is taken here, when the entry is created, not when subscribers handle it.
            OnMessage(new ServerLogServiceEventArgs(DateTime.Now, category, message, provider));
        }
    }

    public class ServerLogServiceEventArgs : EventArgs
    {


        /// <summary>
        /// Создает экземпляр <see cref="ServerLogServiceEventArgs"/>.
        /// </summary>
        public ServerLogServiceEventArgs(DateTime time, ServerLogServiceCategory category, string message, string provider)
        {
            Time = time;
            Category = category;
            Message = message;
            Provider = provider;
        }

        public string Provider { get; }

        public DateTime Time { get; }

        public ServerLogServiceCategory Category { get; }

        public string Message { get; }

        /// <summary>
        /// Formats the entry as time then message, and inserts the provider in parentheses only
        /// when one is set; a provider named Pump gives time (Pump): text.
        /// </summary>
        public override string ToString()
        {
            return string.IsNullOrEmpty(Provider) 
                ? $"{Time}: {Message}" 
                : $"{Time} ({Provider}): {Message}";
        }
    }
}
