/*
 * Sends a notification email through SMTP. Each Send call first reloads the mail settings from
 * config.xml in the application's base directory into SendMail's fields. It then builds the
 * message from those fields, fills the configured body text with the tank number from
 * MailParameters and the current time, and sends it with the configured login.
 */
using System;
using System.Net.Mail;
using System.IO;
using System.Xml;

namespace AutoScale.Email
{
    public class MailParameters
    {
        private string tankNo;
        public string TankNo
        {
            get { return tankNo; }
            set { tankNo = value; }
        }
        public MailParameters() { }
    }
    public class SendMail
    {
        private string MailSubject;
        private string MailBody;
        private string MailFrom;
        private string MailTo;
        private string MailCc;
        private string MailHost;
        private string MailPort;
        private string MailID;
        private string MailPassword;
        private XmlDataDocument xmlData;
        private XmlReaderSettings settings;

        public SendMail() { }

        /// <summary>
        /// Every setting element must exist under the config root, because SelectSingleNode returns
        /// null for a missing one and reading InnerText then throws. XML comments in the file are
        /// skipped.
        /// </summary>
        public void LoadConfig()
        {
            string AppRoot = System.AppDomain.CurrentDomain.BaseDirectory;
            settings = new System.Xml.XmlReaderSettings();
            settings.IgnoreComments = true;
            xmlData = new System.Xml.XmlDataDocument();
            using (XmlReader reader = XmlReader.Create(AppRoot + "\\config.xml", settings)) { xmlData.Load(reader); }
            XmlNode xmlNode = xmlData.SelectSingleNode("config/MailSubject");
            MailSubject = xmlNode.InnerText;
            xmlNode = xmlData.SelectSingleNode("config/MailBody");
            MailBody = xmlNode.InnerText;
            xmlNode = xmlData.SelectSingleNode("config/MailFrom");
            MailFrom = xmlNode.InnerText;
            xmlNode = xmlData.SelectSingleNode("config/MailTo");
            MailTo = xmlNode.InnerText;
            xmlNode = xmlData.SelectSingleNode("config/MailCc");
            MailCc = xmlNode.InnerText;
            xmlNode = xmlData.SelectSingleNode("config/MailHost");
            MailHost = xmlNode.InnerText;
            xmlNode = xmlData.SelectSingleNode("config/MailPort");
            MailPort = xmlNode.InnerText;
            xmlNode = xmlData.SelectSingleNode("config/MailID");
            MailID = xmlNode.InnerText;
            xmlNode = xmlData.SelectSingleNode("config/MailPassword");
            MailPassword = xmlNode.InnerText;
        }
        public void Send(MailParameters mp)
        {
            MailMessage mail = new MailMessage();
            // Settings are read again on every send, so edits to config.xml apply to the next
            // message.
            LoadConfig();
            // MailPort must be an integer string, or Convert.ToInt32 throws before anything is
            // sent.
            SmtpClient SmtpServer = new SmtpClient(MailHost, Convert.ToInt32(MailPort));

            mail.From = new MailAddress(MailFrom);

            // MailTo holds semicolon-separated addresses. A trailing semicolon yields an empty
            // entry, which To.Add rejects with an exception.
            string[] addressArray = MailTo.Split(';');
            for (int i = 0; i < addressArray.Length; i++)
            {
                mail.To.Add(addressArray[i]);
            }
            // MailCc is treated as one address and is skipped when blank or whitespace only.
            if (MailCc.Trim().Length > 0)
            {
                mail.CC.Add(new MailAddress(MailCc));
            }

            mail.Subject = MailSubject;
            // MailBody takes the tank number as {0} and the local time, formatted yyyy/MM/dd HH:mm
            // in 24-hour form, as {1}.
            mail.Body = string.Format(MailBody, mp.TankNo, DateTime.Now.ToString("yyyy/MM/dd HH:mm"));

            SmtpServer.Credentials = new System.Net.NetworkCredential(MailID, MailPassword);
            SmtpServer.Send(mail);
        }
    }
}
