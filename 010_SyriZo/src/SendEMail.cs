/*
 * Sends an HTML email to a list of recipients. It first fetches the SMTP configuration from the
 * API for the given origin using the token, then deserializes that JSON into a KeyValue. It then
 * sends over port 587 with SSL enabled, using the configured host and credentials.
 */
using Newtonsoft.Json;
using System;
using System.Net;
using System.Net.Mail;
using System.Text;
using System.Threading.Tasks;

namespace SyriZo {
    public static class SendEMailClass
    {
        // Async Task and return value pattern
        public async static Task<bool> SendEmail(System.Collections.Generic.List<MailAddress> ToAddrList, string Body, string Subject, string origin, string token)
        {
            try
            {
                string smtpConfig = await ApiReference.GetConfiguration("SMTP_CONFIG", "https://" + origin, token);
                KeyValue smtpSettings = JsonConvert.DeserializeObject<KeyValue>(smtpConfig);

                // The configured user becomes the sender address and the "from" value becomes its
                // display name.
                MailAddress FromAddr = new MailAddress(smtpSettings.Value.user, smtpSettings.Value.from, System.Text.Encoding.UTF8);

                using (SmtpClient SmtpServer = new SmtpClient
                {
                    Host = smtpSettings.Value.host,
                    Port = 587,
                    EnableSsl = true,
                    DeliveryMethod = SmtpDeliveryMethod.Network,
                    UseDefaultCredentials = false,
                    Credentials = new NetworkCredential(smtpSettings.Value.user,smtpSettings.Value.pass)
                })
                using (MailMessage message = new MailMessage())
                {
                    message.From = FromAddr;
                    message.Subject = Subject;
                    message.Body = Body;
                    message.IsBodyHtml = true;
                    message.BodyEncoding = System.Text.Encoding.UTF8;

                    foreach(MailAddress toaddr in ToAddrList)
                    {
                        message.To.Add(toaddr);
                    }

                    // Send is synchronous, so only the configuration fetch is awaited.
                    SmtpServer.Send(message);
                    return true;
                }
            }
            catch (Exception ex)
            {
                // Every error reaches the caller, so the method either returns true or throws and
                // never returns false.
                throw ex;
            }
        }

    }
}
