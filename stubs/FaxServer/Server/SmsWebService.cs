// Stand-in fax server: its SMS web service, which the SMS wrapper delivers to. It checks the
// recipients and the message and keeps the SMS in the store's SMS log.
using System;
using System.Collections.Generic;
using System.Linq;
using LANDETRO.FaxMaker.Utilities;
using LANDETRO.FaxMaker.WebServiceWrapper.Models;

namespace FaxServer
{
    public static class SmsWebService
    {
        public static FaxResult SendSMS(string email, string password, string[] recipients, string message)
        {
            if (recipients == null || recipients.Length == 0)
            {
                return new FaxResult { Error = ErrorCode.RecipientMissing };
            }
            if (!recipients.All(ValidationHelper.IsValidPhoneNumber))
            {
                return new FaxResult { Error = ErrorCode.InvalidFaxDestinationNumber };
            }
            if (string.IsNullOrEmpty(message))
            {
                return new FaxResult { Error = ErrorCode.NoBodyOrAttachmentFile };
            }

            lock (Store.Current)
            {
                User user = Store.Current.FindUser(email, password);
                if (user == null)
                {
                    return new FaxResult();
                }
                Store.Current.SmsLog.Add(new SentSms { Id = Guid.NewGuid().ToString("N"), User = user.Name, Recipients = recipients.ToList(), Message = message, Time = DateTime.Now });
                return new FaxResult { Success = true };
            }
        }
    }

    /// <summary>
    /// An SMS as the user sent it.
    /// </summary>
    public class SentSms
    {
        public string Id { get; set; }

        /// <summary>
        /// The name of the user who sent it.
        /// </summary>
        public string User { get; set; }

        /// <summary>
        /// The mobile numbers.
        /// </summary>
        public List<string> Recipients { get; set; }

        public string Message { get; set; }

        public DateTime Time { get; set; }
    }
}
