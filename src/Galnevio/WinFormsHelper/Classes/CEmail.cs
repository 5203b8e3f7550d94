/*
 * Sends mail over SMTP through one SmtpClient built in the constructor, which adds credentials
 * only when a user name is given. Callers either pass every part of the message to SendEmail, or
 * fill the public fields and call SendEMail, which forwards them and turns any exception into a
 * false result. Recipient lists hold address strings, and the attachment list holds
 * CMailAttachement objects.
 */
using System;
using System.Collections;
using System.Net;
using System.Net.Mail;
using System.IO;

namespace Galnevio.WinFormsHelper.Classes
{
    public class CEmail
    {
        public String from;
        public ArrayList aTo;
        public ArrayList aCCTo;
        public ArrayList aBCCTo;
        public String title;
        public ArrayList aAttachements;
        public String body;
        public bool is_html;
        private SmtpClient m_oSmtpClient;

        /// <summary>
        /// A user name that is empty or only whitespace leaves the client without credentials, and
        /// a null user name throws on Trim.
        /// </summary>
        public CEmail(string smtp_server, string username, string password )
        {
            this.m_oSmtpClient = new SmtpClient(smtp_server);
            if (username.Trim().Length > 0)
            {
                NetworkCredential oCredentials = new NetworkCredential(username, password );
                m_oSmtpClient.Credentials = oCredentials;
            }
        }

        /// <summary>
        /// Returns true or throws. An address MailAddress cannot parse, a list element of the wrong
        /// type, or a failed send all raise an exception, while null lists are simply skipped.
        /// </summary>
        public bool SendEmail( string from, ArrayList aTo, ArrayList aCCTo, ArrayList aBCCTo, string subject, ArrayList aAttachements, string body, bool is_html)
        {
            MailMessage msg = new MailMessage();
            msg.From = new MailAddress(from);
            if (aTo != null)
            {
                foreach (string to in aTo)
                {
                    msg.To.Add(new MailAddress(to));
                }
            }

            if (aCCTo != null)
            {
                foreach (string cc in aCCTo)
                {
                    msg.CC.Add(new MailAddress(cc));
                }
            }

            if (aBCCTo != null)
            {
                foreach (string bcc in aBCCTo)
                {
                    msg.Bcc.Add(new MailAddress(bcc));
                }
            }


            msg.Subject = subject;

            if (aAttachements != null)
            {
                foreach (CMailAttachement attachement in aAttachements)
                {
                    msg.Attachments.Add(new Attachment(attachement.Stream, attachement.FileName));
                }
            }


            msg.Body = body;
            msg.IsBodyHtml = is_html;

            m_oSmtpClient.EnableSsl = true;
        
            m_oSmtpClient.ClientCertificates.Add(new System.Security.Cryptography.X509Certificates.X509Certificate());
            m_oSmtpClient.Send(msg);

            return true;
        }

        /// <summary>
        /// Reports any failure from SendEmail as false and discards the exception.
        /// </summary>
        public bool SendEMail()
        {
            bool result = true;
            try
            {

                SendEmail(this.from, this.aTo, this.aCCTo, this.aBCCTo, this.title, this.aAttachements, this.body, this.is_html);
            }
            catch
            {
                result = false;
            }
            return result;
        }
    }
}
