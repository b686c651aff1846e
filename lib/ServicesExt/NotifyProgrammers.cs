using System.Configuration;
using System.Net.Configuration;
using System.Net.Mail;

namespace ServicesExt
{
    /// <summary>
    /// Письмо программистам. Отправляется через SmtpClient по настройкам system.net/mailSettings файла конфигурации
    /// (там же адрес отправителя); способ доставки и папка писем берутся оттуда явно, так как SmtpClient в Mono их не читает.
    /// </summary>
    public class NotifyProgrammers
    {
        private readonly string _mailTo;

        /// <summary>
        /// Письмо на адрес (или несколько адресов через запятую или точку с запятой).
        /// </summary>
        public NotifyProgrammers(string mailTo)
        {
            _mailTo = mailTo;
        }

        /// <summary>
        /// Тема письма.
        /// </summary>
        public string Caption { get; set; }

        /// <summary>
        /// Текст письма (HTML).
        /// </summary>
        public string Message { get; set; }

        /// <summary>
        /// Отправить письмо.
        /// </summary>
        public void Send()
        {
            using (var message = new MailMessage { Subject = Caption, Body = Message, IsBodyHtml = true })
            using (var client = new SmtpClient())
            {
                var smtp = (SmtpSection)ConfigurationManager.GetSection("system.net/mailSettings/smtp");
                if (smtp != null)
                {
                    client.DeliveryMethod = smtp.DeliveryMethod;
                    client.PickupDirectoryLocation = smtp.SpecifiedPickupDirectory.PickupDirectoryLocation;
                }
                message.To.Add(_mailTo.Replace(';', ','));
                client.Send(message);
            }
        }
    }
}
