using System.Net.Mail;

namespace Ixnerix.Shared
{
    /// <summary>
    /// Sends a text (a log, a debug stream) to the vendor by e-mail. The mail server comes from
    /// <see cref="Configure"/>, else from the program's system.net/mailSettings configuration.
    /// </summary>
    public class MailDaemon
    {
        private static string smtpHost;
        private static string senderAddress;

        private MailDaemon()
        {
        }

        public string Subject { get; set; }

        public string Body { get; set; }

        public string DestinationAddess { get; set; }

        /// <summary>
        /// Whether <see cref="Send"/> sends a mail whose body is empty; otherwise it sends nothing.
        /// </summary>
        public bool EmptyLogSend { get; set; }

        /// <summary>
        /// Sets the mail server and the sender address of every daemon.
        /// </summary>
        public static void Configure(string host, string sender)
        {
            MailDaemon.smtpHost = host;
            MailDaemon.senderAddress = sender;
        }

        public static MailDaemon GetDaemon()
        {
            return new MailDaemon();
        }

        public void Send()
        {
            if (string.IsNullOrEmpty(this.Body) && !this.EmptyLogSend)
            {
                return;
            }

            using (var client = string.IsNullOrEmpty(MailDaemon.smtpHost) ? new SmtpClient() : new SmtpClient(MailDaemon.smtpHost))
            using (var mail = new MailMessage())
            {
                if (!string.IsNullOrEmpty(MailDaemon.senderAddress))
                {
                    mail.From = new MailAddress(MailDaemon.senderAddress);
                }

                mail.To.Add(this.DestinationAddess);
                mail.Subject = this.Subject;
                mail.Body = this.Body ?? string.Empty;
                client.Send(mail);
            }
        }
    }
}
