/*
 * Exposes an SMTP client's server, port, SSL and credential settings, and Send, through an
 * interface.
 */
using System.Net;
using System.Net.Mail;

namespace PRIVITIA.Welfare.Common.Mail
{
    public interface ISmtpClient
    {
        string Host { get; set; }
        int Port { get; set; }
        bool EnableSsl { get; set; }
        NetworkCredential Credentials { get; set; }
        void Send(MailMessage mail);
    }
}
