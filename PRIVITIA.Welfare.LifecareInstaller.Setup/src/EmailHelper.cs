using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Mail;
using System.Net.Mime;
using System.Text;
using PRIVITIA.Welfare.LifecareInstaller.Common.Log;

namespace PRIVITIA.Welfare.LifecareInstaller.Setup
{
    /// <summary>
    /// Sends the installation report: an HTML body with a plain text alternative and the detailed log attached.
    /// A failure to send is logged, never thrown: the report must not fail the installation.
    /// </summary>
    public class EmailHelper
    {
        private readonly ILog _log;

        public EmailHelper(ILog log)
        {
            _log = log;
        }

        public bool SendEmail(string smtpServer, string from, IEnumerable<string> recipients, string subject, string htmlBody, string plainBody, string htmlLogContent)
        {
            try
            {
                using (var message = new MailMessage())
                using (var client = new SmtpClient(smtpServer))
                {
                    message.From = new MailAddress(from);
                    foreach (var recipient in recipients)
                    {
                        message.To.Add(recipient);
                    }

                    message.Subject = subject;
                    message.AlternateViews.Add(AlternateView.CreateAlternateViewFromString(plainBody, Encoding.UTF8, MediaTypeNames.Text.Plain));
                    message.AlternateViews.Add(AlternateView.CreateAlternateViewFromString(htmlBody, Encoding.UTF8, MediaTypeNames.Text.Html));

                    if (!string.IsNullOrEmpty(htmlLogContent))
                    {
                        var log = new MemoryStream(Encoding.UTF8.GetBytes(htmlLogContent));
                        message.Attachments.Add(new Attachment(log, "InstallationLog.html", MediaTypeNames.Text.Html));
                    }

                    client.Send(message);
                }

                return true;
            }
            catch (Exception e)
            {
                _log?.TraceMsg(LogEventType.Warning, e, "Failed to send email to {0}: {1}", string.Join(";", recipients), e.Message);
                return false;
            }
        }
    }
}
