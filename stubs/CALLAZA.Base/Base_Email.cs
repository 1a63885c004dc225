// Replacement of the maker's framework (CALLAZA.Base): sends an e-mail through System.Net.Mail to the SMTP host and port it is given.
using System;
using System.Net;
using System.Net.Mail;

namespace CALLAZA.Base
{
    public class CALLAZA_EmailViaSMTP
    {
        public CALLAZA_EmailViaSMTP() { CALLAZA_p_Port = 25; }
        public string CALLAZA_p_AttachmentFile { get; set; }
        public string CALLAZA_p_Body { get; set; }
        public string CALLAZA_p_Domain { get; set; }
        public bool CALLAZA_p_EnableSsl { get; set; }
        public string CALLAZA_p_From { get; set; }
        public string CALLAZA_p_FromDisplay { get; set; }
        public string CALLAZA_p_Host { get; set; }
        public string CALLAZA_p_Password { get; set; }
        public int CALLAZA_p_Port { get; set; }
        public string CALLAZA_p_Sender { get; set; }
        public string CALLAZA_p_Subject { get; set; }
        /// <summary>One or more addresses separated by ',' or ';'.</summary>
        public string CALLAZA_p_To { get; set; }
        public bool CALLAZA_p_UseDefaultCredentials { get; set; }
        public string CALLAZA_p_User { get; set; }

        /// <summary>Sends the message (bAsync: in the background, errors then not reported); sErrMsg = "" or the failure.</summary>
        public void CALLAZA_m_SendEmail(bool bAsync, out string sErrMsg)
        {
            sErrMsg = "";
            try
            {
                MailMessage m = new MailMessage();
                m.From = string.IsNullOrEmpty(CALLAZA_p_FromDisplay) ? new MailAddress(CALLAZA_p_From) : new MailAddress(CALLAZA_p_From, CALLAZA_p_FromDisplay);
                if (!string.IsNullOrEmpty(CALLAZA_p_Sender)) m.Sender = new MailAddress(CALLAZA_p_Sender);
                foreach (string to in (CALLAZA_p_To ?? "").Split(new[] { ',', ';' }, StringSplitOptions.RemoveEmptyEntries)) m.To.Add(to.Trim());
                m.Subject = CALLAZA_p_Subject ?? "";
                m.Body = CALLAZA_p_Body ?? "";
                if (!string.IsNullOrEmpty(CALLAZA_p_AttachmentFile)) m.Attachments.Add(new Attachment(CALLAZA_p_AttachmentFile));
                SmtpClient c = new SmtpClient(CALLAZA_p_Host, CALLAZA_p_Port) { EnableSsl = CALLAZA_p_EnableSsl, UseDefaultCredentials = CALLAZA_p_UseDefaultCredentials };
                if (!CALLAZA_p_UseDefaultCredentials && !string.IsNullOrEmpty(CALLAZA_p_User))
                    c.Credentials = string.IsNullOrEmpty(CALLAZA_p_Domain) ? new NetworkCredential(CALLAZA_p_User, CALLAZA_p_Password) : new NetworkCredential(CALLAZA_p_User, CALLAZA_p_Password, CALLAZA_p_Domain);
                if (bAsync) { c.SendCompleted += (s, e) => { m.Dispose(); c.Dispose(); }; c.SendAsync(m, null); return; }
                using (m) using (c) c.Send(m);
            }
            catch (Exception ex) { sErrMsg = ex.Message + (ex.InnerException != null ? " " + ex.InnerException.Message : ""); }
        }
    }
}
