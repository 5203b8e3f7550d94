/*
 * Integration tests for CEmail and CEmailHelper that send real mail through a local SMTP server
 * run by a Python script and then read the stored messages back as raw text. SmtpServer is an
 * xUnit class fixture that starts the script once for the test class and waits for its ready line.
 * It also replaces the process-wide certificate check with one that accepts only the certificate
 * the script wrote. Each test instance empties the mailbox in its constructor, so each test's
 * assertions see only the mail that test sent.
 */
using System;
using System.Collections;
using System.Configuration;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Configuration;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using Galnevio.WinFormsHelper.Classes;
using Xunit;

namespace Galnevio.WinFormsHelper.Tests
{
    /// <summary>
    /// Runs smtp_server.py (aiosmtpd) on the port that App.config gives SmtpClient, and trusts only
    /// the certificate that the server made.
    /// </summary>
    public class SmtpServer : IDisposable
    {
        public const string User = "tester", Password = "secret";
        /// <summary>
        /// A fresh folder under the temp path for each fixture keeps mailboxes apart between runs;
        /// Dispose deletes it with all its contents.
        /// </summary>
        public readonly string Folder = Path.Combine(Path.GetTempPath(), "smtp-" + Guid.NewGuid().ToString("N"));
        private readonly Process process;

        public SmtpServer()
        {
            Directory.CreateDirectory(Folder);
            // The port comes from the same configuration section SmtpClient reads, so the clients
            // under test reach the script without being given a port.
            SmtpSection smtp = (SmtpSection)ConfigurationManager.GetSection("system.net/mailSettings/smtp");
            // Script arguments, in order: port, mail folder, user, password. Standard input is
            // redirected so Dispose can close it, and standard output is redirected so the ready
            // line can be read.
            process = Process.Start(new ProcessStartInfo("/usr/bin/python3",
                string.Join(" ", "smtp_server.py", smtp.Network.Port, Folder, User, Password))
            {
                UseShellExecute = false,
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                WorkingDirectory = AppDomain.CurrentDomain.BaseDirectory,
            });
            // Blocks until the script prints its first line; any other text fails fixture
            // creation, and the certificate file read next is expected to exist by then.
            Assert.Equal("ready", process.StandardOutput.ReadLine());
            byte[] own = new X509Certificate(Path.Combine(Folder, "cert.pem")).GetRawCertData();
            // Compares the server's raw certificate bytes with the file the script wrote, so this
            // one certificate passes whatever its chain or name errors, and every other
            // certificate is rejected.
            ServicePointManager.ServerCertificateValidationCallback =
                (sender, certificate, chain, errors) => certificate.GetRawCertData().SequenceEqual(own);
        }

        /// <summary>Raw text of the messages received since the last call.</summary>
        public string[] TakeMessages()
        {
            // Deletes each file after reading it, so a call returns only what arrived since the
            // previous call; an empty array means nothing was stored.
            string[] files = Directory.GetFiles(Path.Combine(Folder, "mail", "new"));
            string[] texts = files.Select(File.ReadAllText).ToArray();
            foreach (string file in files)
                File.Delete(file);
            return texts;
        }

        public void Dispose()
        {
            // Restores the default certificate check first, so nothing later in the process keeps
            // this fixture's callback.
            ServicePointManager.ServerCertificateValidationCallback = null;
            // Closing standard input is the stop signal the fixture gives; a process still running
            // after 5000 ms is killed before the folder is removed.
            process.StandardInput.Close();
            if (!process.WaitForExit(5000))
                process.Kill();
            Directory.Delete(Folder, true);
        }
    }

    public class EmailTests : IClassFixture<SmtpServer>
    {
        private readonly SmtpServer server;

        public EmailTests(SmtpServer server)
        {
            this.server = server;
            // The fixture and its mailbox are shared by all tests in the class, so mail left by an
            // earlier test is discarded here.
            server.TakeMessages();
        }

        private static ArrayList List(params object[] items)
        {
            return new ArrayList(items);
        }

        private static CMailAttachement Attachment(string name, string content)
        {
            // The text goes in as ASCII bytes, so the test can look for the same bytes in Base64
            // in the received message.
            return new CMailAttachement(new MemoryStream(Encoding.ASCII.GetBytes(content)), name);
        }

        [Fact]
        public void SendEmailOverStartTlsWithLoginCarriesListsHtmlAndAttachment()
        {
            CEmail email = new CEmail("localhost", SmtpServer.User, SmtpServer.Password);
            // Two To addresses, one Cc, a null Bcc list, one attachment, and an HTML body selected
            // by the last argument being true.
            Assert.True(email.SendEmail("from@example.com", List("to1@example.com", "to2@example.com"), List("cc@example.com"), null,
                "Report", List(Attachment("report.txt", "attached content")), "<b>Hello</b>", true));

            string message = Assert.Single(server.TakeMessages());
            Assert.Contains("From: from@example.com", message);
            Assert.Contains("To: to1@example.com, to2@example.com", message);
            Assert.Contains("Cc: cc@example.com", message);
            // A null Bcc list must leave no Bcc header at all.
            Assert.DoesNotContain("Bcc:", message);
            Assert.Contains("Subject: Report", message);
            Assert.Contains("text/html", message);
            Assert.Contains("<b>Hello</b>", message);
            Assert.Contains("report.txt", message);
            Assert.Contains(Convert.ToBase64String(Encoding.ASCII.GetBytes("attached content")), message);
        }

        [Fact]
        public void SendEMailFromFieldsReturnsFalseOnAnyFailure()
        {
            CEmail email = new CEmail("localhost", SmtpServer.User, SmtpServer.Password);
            email.from = "from@example.com";
            email.aTo = List("to@example.com");
            email.title = "From fields";
            email.body = "plain body";
            Assert.True(email.SendEMail());
            Assert.Contains("Subject: From fields", Assert.Single(server.TakeMessages()));

            CEmail wrongPassword = new CEmail("localhost", SmtpServer.User, "wrong");
            wrongPassword.from = email.from;
            wrongPassword.aTo = email.aTo;
            // A rejected login must come back as false from SendEMail rather than as an exception.
            Assert.False(wrongPassword.SendEMail());

            // An unparsable recipient also gives false, and neither failing send may leave a
            // message in the mailbox.
            email.aTo = List("not an address");
            Assert.False(email.SendEMail());
            Assert.Empty(server.TakeMessages());
        }

        [Fact]
        public void PlainSendersNeedNoLogin()
        {
            CEmailHelper helper = new CEmailHelper("localhost");
            Assert.True(helper.SendEmail("from@example.com", List("to@example.com"), "Plain", List(Attachment("a.txt", "plain attachment")), "plain body", false));
            string message = Assert.Single(server.TakeMessages());
            Assert.Contains("Subject: Plain", message);
            Assert.Contains("plain body", message);
            Assert.Contains("a.txt", message);

            // With a one-space user name and an empty password, the send is expected to succeed
            // without a login.
            CEmail anonymous = new CEmail("localhost", " ", "");
            Assert.True(anonymous.SendEmail("from@example.com", List("to@example.com"), null, null, "Anonymous", null, "text", false));
            Assert.Contains("Subject: Anonymous", Assert.Single(server.TakeMessages()));
        }
    }
}
