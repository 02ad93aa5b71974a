using LANDETRO.FaxMaker.WebServiceWrapper.Models;
using LANDETRO.FM.ML.WSAPI.FMDataContract;
using System;

namespace LANDETRO.FaxMaker.Portal.UI.Models
{
    /// <summary>
    /// Carries one fax request from the portal, and the coverpage, resolution and billing code
    /// fields line up with the defaults in FaxClientModel.
    /// </summary>
    public class ClientSendFaxModel
    {
        /// <summary>
        /// A string representing the email address to which the fax receiver will be sent.
        /// </summary>
        public string To { get; set; }

        /// <summary>
        /// The body of the message.
        /// </summary>
        public string Body { get; set; }

        /// <summary>
        /// The subject of the email message.
        /// If this value is null or empty, the subject will default to null or empty value ("No Subject").
        /// </summary>
        public string Subject { get; set; }

        /// <summary>
        /// The order by which the attachments must be faxed.
        /// List of file names separated by commas. ex: file1.txt,file2.txt,file3.txt
        /// </summary>
        public string FileOrder { get; set; }

        /// <summary>
        /// Whether the user wants to use a Coverpage.
        /// </summary>
        public bool UseCoverPage { get; set; }

        /// <summary>
        /// The Coverpage to be used.
        /// </summary>
        public string Coverpage { get; set; }

        /// <summary>
        /// The resolution to fax.
        /// Can be either STANDARD or FINE if the selected country supports it.
        /// </summary>
        public FaxResolution Resolution { get; set; }

        /// <summary>
        /// The priority of a fax.
        /// Can be either LOW, NORMAL or HIGH.
        /// </summary>
        public FaxPriority Priority { get; set; }

        /// <summary>
        /// A model representing the schedule atributes of a fax.
        /// FaxSchedule can be either NORMAL or TIMED. 
        /// If Schedule is set to TIMED, the ScheduleDateTime value must be set.
        /// </summary>
        public FaxSchedule Schedule { get; set; }

        /// <summary>
        /// A date represented as text whenever you want the fax to be faxed.
        /// If the system is in the 24/7 mode, the existent values in this parameter will not be respected
        /// and the fax receivers will be instantly sent.
        /// </summary>
        public DateTime? ScheduleDateTime { get; set; }

        /// <summary>
        /// A string representing the Billing Code associated with a fax.
        /// </summary>
        public string BillingCode { get; set; }

    }
}
