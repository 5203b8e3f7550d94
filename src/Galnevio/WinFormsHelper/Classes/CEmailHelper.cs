/*
 * Sends one SMTP message with To recipients and stream attachments taken from ArrayLists, through
 * a client that this class gives no credentials or SSL settings.
 */
using System.Collections;
using System.Net.Mail;
using System.IO;

namespace Galnevio.WinFormsHelper.Classes
{
    public class CEmailHelper
    {
        private SmtpClient m_oSmtpClient;

     /// <summary>
     /// Fully qualified domain name of the smtp server
     /// </summary>
        public CEmailHelper(string smtp_server)
        {
            this.m_oSmtpClient = new SmtpClient(smtp_server);
        }

        /// <summary>
        /// Unlike CEmail.SendEmail, both lists must be non-null because they are iterated directly.
        /// It returns true or throws on a bad address or a failed send.
        /// </summary>
        public bool SendEmail(string from, ArrayList aTo, string subject, ArrayList aAttachements, string body, bool is_html)
        {
            MailMessage msg = new MailMessage();
            msg.From = new MailAddress(from);

            foreach (string to in aTo)
            {
                msg.To.Add(new MailAddress(to));
            }

            msg.Subject = subject;

            foreach (CMailAttachement attachement in aAttachements)
            {
                msg.Attachments.Add(new Attachment(attachement.Stream, attachement.FileName));
            }


            msg.Body = body;
            msg.IsBodyHtml = is_html;

            m_oSmtpClient.Send(msg);

            return true;
        }

    }
}
