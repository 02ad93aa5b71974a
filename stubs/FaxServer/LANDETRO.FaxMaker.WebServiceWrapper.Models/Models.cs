// Stand-in for the fax web-service wrapper's models: what a fax is sent with and what comes back.
using System.Collections.Generic;

namespace LANDETRO.FaxMaker.WebServiceWrapper.Models
{
    /// <summary>
    /// Why the fax server refused a fax or an SMS; 0 is no error.
    /// </summary>
    public enum ErrorCode
    {
        FailedToUploadFile = 1,
        RecipientMissing = 2,
        InvalidFaxDestinationNumber = 3,
        NoCoverPageNoAttachment = 4,
        NoBodyOrAttachmentFile = 5
    }

    public class FaxResult
    {
        public bool Success { get; set; }

        public ErrorCode Error { get; set; }
    }

    public class UserDetails
    {
        public string FaxNumber { get; set; }
    }

    public class FileData
    {
        public string Filename { get; set; }

        public byte[] Data { get; set; }
    }

    public class CoverPageDetailsModel
    {
        public string Name { get; set; }

        public string Subject { get; set; }

        public string Content { get; set; }
    }
}
