using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Web;
using System.Windows.Forms;

namespace NortaNia.Utilities
{
    public enum NotificationType
    {
        Silent,
        MessageBox
    }

    public interface ILogger
    {
        void Log(string text);
    }

    /// <summary>
    /// Hands each logged exception to every added logger; unless silent, it also tells the user.
    /// A logger that fails is skipped.
    /// </summary>
    public class ExceptionLogger
    {
        private readonly List<ILogger> _loggers = new List<ILogger>();

        public NotificationType NotificationType { get; set; }

        public void AddLogger(ILogger logger)
        {
            _loggers.Add(logger);
        }

        public void LogException(Exception exception, string context, string details)
        {
            var text = new StringBuilder()
                .AppendFormat("{0:yyyy-MM-dd HH:mm:ss} {1} {2}", DateTime.Now, context, details).AppendLine()
                .AppendLine(exception.ToString()).ToString();
            foreach (var logger in _loggers)
            {
                try
                {
                    logger.Log(text);
                }
                catch (Exception)
                {
                }
            }
            if (NotificationType != NotificationType.Silent)
                System.Windows.Forms.MessageBox.Show(exception.Message, Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
        }
    }

    /// <summary>
    /// Appends to errors.log in the user's application data folder.
    /// </summary>
    public class TextFileLogger : ILogger
    {
        public void Log(string text)
        {
            File.AppendAllText(Path.Combine(Application.UserAppDataPath, "errors.log"), text);
        }
    }

    /// <summary>
    /// Posts the text to Url, as the form data that QueryString formats.
    /// </summary>
    public class WebsiteLogger : ILogger
    {
        public string Url { get; set; }
        public string QueryString { get; set; }

        public void Log(string text)
        {
            using (var client = new WebClient())
            {
                client.Headers[HttpRequestHeader.ContentType] = "application/x-www-form-urlencoded";
                client.UploadString(Url, string.Format(QueryString, HttpUtility.UrlEncode(text)));
            }
        }
    }
}
