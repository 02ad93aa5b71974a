namespace LANDETRO.FaxMaker.Portal.UI.Models
{
    /// <summary>
    /// Holds only the recipient and the text, with no schedule, priority or billing code.
    /// </summary>
    public class ClientSendSMSModel
    {
        /// <summary>
        /// A string representing the email address to which the fax receiver will be sent.
        /// </summary>
        public string To { get; set; }

        /// <summary>
        /// The message to be sent
        /// </summary>
        public string Message { get; set; }
    }
}
