// Stand-in fax server: its fax web service, which the fax wrapper delivers to. It checks what the
// fax server checks before it accepts a fax and puts the fax in the store's outgoing queue.
using System;
using System.Collections.Generic;
using System.Linq;
using LANDETRO.FaxMaker.Utilities;
using LANDETRO.FaxMaker.WebServiceWrapper.Models;
using LANDETRO.FM.ML.WSAPI.FMDataContract;

namespace FaxServer
{
    public static class FaxWebService
    {
        public static FaxResult SendFax(string email, string password, List<UserDetails> recipients, List<FileData> documents, CoverPageDetailsModel coverpage, FaxPriority priority, FaxResolution resolution, FaxSchedule schedule, string billingCode, DateTime? scheduleDateTime)
        {
            documents = documents ?? new List<FileData>();
            ErrorCode? error = null;
            if (recipients == null || recipients.Count == 0)
            {
                error = ErrorCode.RecipientMissing;
            }
            else if (recipients.Any(r => r == null || !ValidationHelper.IsValidPhoneNumber(r.FaxNumber)))
            {
                error = ErrorCode.InvalidFaxDestinationNumber;
            }
            else if (documents.Any(d => d == null || d.Data == null || d.Data.Length == 0))
            {
                error = ErrorCode.FailedToUploadFile;
            }
            else if (coverpage == null && documents.Count == 0)
            {
                error = ErrorCode.NoCoverPageNoAttachment;
            }
            else if (documents.Count == 0 && string.IsNullOrEmpty(coverpage.Subject) && string.IsNullOrEmpty(coverpage.Content))
            {
                error = ErrorCode.NoBodyOrAttachmentFile;
            }
            if (error.HasValue)
            {
                return new FaxResult { Error = error.Value };
            }

            lock (Store.Current)
            {
                User user = Store.Current.FindUser(email, password);
                if (user == null)
                {
                    return new FaxResult();
                }
                Store.Current.Queue.Add(new QueuedFax
                {
                    Id = Guid.NewGuid().ToString("N"),
                    User = user.Name,
                    Recipients = recipients.Select(r => r.FaxNumber).ToList(),
                    Subject = coverpage == null ? null : coverpage.Subject,
                    Body = coverpage == null ? null : coverpage.Content,
                    Coverpage = coverpage == null ? null : coverpage.Name,
                    Files = documents,
                    Resolution = resolution,
                    Priority = priority,
                    Schedule = schedule,
                    ScheduleDateTime = scheduleDateTime,
                    BillingCode = billingCode,
                    Time = DateTime.Now
                });
                Store.Current.WriteEvent("{0} queued a fax to {1}.", user.Name, string.Join(", ", recipients.Select(r => r.FaxNumber)));
                return new FaxResult { Success = true };
            }
        }
    }

    /// <summary>
    /// A fax in the outgoing queue, as the user sent it.
    /// </summary>
    public class QueuedFax
    {
        public string Id { get; set; }

        /// <summary>
        /// The name of the user who sent it.
        /// </summary>
        public string User { get; set; }

        /// <summary>
        /// The fax numbers.
        /// </summary>
        public List<string> Recipients { get; set; }

        public string Subject { get; set; }

        public string Body { get; set; }

        /// <summary>
        /// The name of the cover page; null or empty for the default one.
        /// </summary>
        public string Coverpage { get; set; }

        /// <summary>
        /// The attachments, in the order they are faxed.
        /// </summary>
        public List<FileData> Files { get; set; }

        public FaxResolution Resolution { get; set; }

        public FaxPriority Priority { get; set; }

        public FaxSchedule Schedule { get; set; }

        /// <summary>
        /// When a fax with Schedule SendAt is to be sent, in the server's time.
        /// </summary>
        public DateTime? ScheduleDateTime { get; set; }

        public string BillingCode { get; set; }

        /// <summary>
        /// When the fax was queued.
        /// </summary>
        public DateTime Time { get; set; }
    }
}
