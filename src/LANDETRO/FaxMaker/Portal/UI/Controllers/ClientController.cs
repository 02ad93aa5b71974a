/*
 * Serves the portal's fax and SMS client pages and their JSON endpoints. It renders the fax form
 * with the user's saved defaults, validates and sends faxes and SMS through the web-service
 * wrappers, and lists, saves and deletes address book contacts. Every send and address book call
 * takes the signed-in user from SessionHelper and passes their identity, and where needed their
 * password, to WCFClient or the Fax/SMS wrappers. Attachments come either from the multipart
 * request or from a file already in the upload directory under a token id, which Index hands to
 * the view and SendFax reads back. Whether the user has an Exchange address book is worked out
 * once per session and cached in the session, and listing, editing and deleting contacts all
 * consult it.
 */
using LANDETRO.FaxMaker.AddressBook;
using LANDETRO.FaxMaker.Portal.UI.Models;
using LANDETRO.FaxMaker.Portal.UI.Other;
using LANDETRO.FaxMaker.Settings;
using LANDETRO.FaxMaker.UserManagement;
using LANDETRO.FaxMaker.Utilities;
using LANDETRO.FaxMaker.WebServiceWrapper;
using LANDETRO.FaxMaker.WebServiceWrapper.Models;
using LANDETRO.FM.ML.WSAPI.FMDataContract;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using ConfigManager = LANDETRO.FaxMaker.Portal.UI.Other.ConfigManager;

namespace LANDETRO.FaxMaker.Portal.UI.Controllers
{
    /// <summary>
    /// Handle to client UI for fax and sms.
    /// </summary>
    [FMPermissionsAuthorize(FMPermissions.CanSendFax, FMPermissions.CanSendSms)]
    public class ClientController : BaseController
    {
        /// <summary>
        /// Session key holding the cached Exchange flag, as a boxed bool. It is written by
        /// HasExchange and by GetRecipients when the client passes an explicit value, and read back
        /// by HasExchange.
        /// </summary>
        private const string hasExchangeIdentifier = "Session:HasExchange";

        /// <summary>
        /// The optional id is a token naming a file already in the upload directory. When that file
        /// exists, its token and size go to the view so the form can show it as a pending
        /// attachment.
        /// </summary>
        public ActionResult Index(string id)
        {
            // A user without fax permission is sent to the SMS client instead, and SmsClient does
            // the reverse for users without SMS permission.
            if (!SessionHelper.AuthenticatedUser.IsInRole(FMPermissions.CanSendFax))
            {
                return RedirectToAction("SmsClient");
            }

            FaxClientModel model;
            try
            {
                // Get user settings.
                UserSettings settings = WCFClient.GetUserSettings(SessionHelper.AuthenticatedUser.FMIdentity.Guid);
                // With no stored settings the form starts with the cover page switched on and the
                // other fields left at their defaults.
                if (settings == null)
                {
                    model = new FaxClientModel() { UseCoverPage = true };
                }
                else
                {
                    model = new FaxClientModel();
                    model.BillingCode = settings.BillingCode;
                    model.Coverpage = settings.Coverpage;
                    model.Resolution = settings.Resolution;
                    model.Signature = settings.Signature;
                    // The cover page is off only when the setting is explicitly false, so null
                    // gives true, true gives true, and false gives false.
                    model.UseCoverPage = (settings.UseCoverpage.HasValue && !settings.UseCoverpage.Value) ? false : true;
                }
            }
            catch (Exception ex)
            {
                // A failure to load settings is logged and the page still renders, using a model
                // with default values.
                Logger.Instance.Error(ex);
                model = new FaxClientModel();
            }

            // IsPlainFileName keeps the token from carrying path separators or the "." and ".."
            // entries, so it cannot reach another directory level when it is joined to the
            // extension.
            if (!string.IsNullOrEmpty(id) && IsPlainFileName(id))
            {
                string filename = id + ClientPrinterController.Extension;
                FileInfo fileInfo = UploadDirectory.GetFileInfo(filename);
                if (fileInfo.Exists)
                {
                    ViewBag.TokenId = id;
                    ViewBag.FileSize = fileInfo.Length;
                }
                else
                {
                    // A missing file is only logged, and the page renders without a pending
                    // attachment.
                    Logger.Instance.Warn("Token Id {0} passed but file doesn't exists on disk", id);
                }
            }

            // Ajax requests receive only the partial view so the client can swap it into an
            // existing page.
            if (Request.IsAjaxRequest())
            {
                return PartialView(model);
            }
            return View(model);
        }

        public ActionResult SmsClient()
        {
            if (!SessionHelper.AuthenticatedUser.IsInRole(FMPermissions.CanSendSms))
            {
                return RedirectToAction("Index", "Client");
            }

            if (Request.IsAjaxRequest())
            {
                return PartialView();
            }
            return View();
        }

        /// <summary>
        /// Returns the session-cached Exchange flag, and runs the web-service check on the first
        /// call in a session.
        /// </summary>
        public JsonResult UserHasExchange()
        {
            return GetJson(this.HasExchange, null);
        }

        [HttpPost]
        public JsonResult SendFax(ClientSendFaxModel document)
        {
            List<FileData> uploadedDocuments = null;
            string fileNamesTempStorage = string.Empty;
            // FileOrder is a comma-separated list of keys, each either a form field in
            // Request.Files or a token for a file already on disk. UploadHelper keeps this order
            // when it builds the attachment list.
            if (document.FileOrder != null)
            {
                List<string> fileNames = document.FileOrder.Split(',').ToList();
                try
                {
                    uploadedDocuments = UploadHelper(fileNames, Request.Files, out fileNamesTempStorage);
                }
                catch (Exception ex)
                {
                    Logger.Instance.Error(ex);
                    return GetJson(false, new FaxResult() { Error = ErrorCode.FailedToUploadFile });
                }
            }

            if (string.IsNullOrEmpty(document.To))
            {
                return GetJson(false, new FaxResult() { Error = ErrorCode.RecipientMissing });
            }

            // Verify all recipients are valid.
            List<UserDetails> recipients = JsonConvert.DeserializeObject<List<UserDetails>>(document.To);

            for (int i = 0; i < recipients.Count; i++)
            {
                if (!ValidationHelper.IsValidPhoneNumber(recipients[i].FaxNumber))
                {
                    return GetJson(false, new FaxResult() { Error = ErrorCode.InvalidFaxDestinationNumber });
                }
            }

            // Without a cover page the fax has no content other than its attachments, so at least
            // one attachment is required.
            if (!document.UseCoverPage)
            {
                if (uploadedDocuments == null || uploadedDocuments.Count == 0)
                {
                    return GetJson(false, new FaxResult() { Error = ErrorCode.NoCoverPageNoAttachment });
                }
            }

            if (HasNoBodyOrAttachmentFile(document, uploadedDocuments))
            {
                return GetJson(false, new FaxResult() { Error = ErrorCode.NoBodyOrAttachmentFile });
            }

            // Create CoverPageModel and pass that instead of subject and body.
            CoverPageDetailsModel coverpageDetails = new CoverPageDetailsModel() { Name = document.Coverpage, Subject = document.Subject, Content = document.Body };

            FMPrincipalEx identity = SessionHelper.AuthenticatedUser;
            LANDETRO.FaxMaker.WebServiceWrapper.Fax fax = new LANDETRO.FaxMaker.WebServiceWrapper.Fax(ConfigManager.FaxWSAPI, Logger.Instance);
            // Only the SendAt schedule uses ScheduleDateTime. The value arrives in the client's
            // time and is converted to server time before it reaches the service.
            if (document.Schedule == FaxSchedule.SendAt)
            {
                if (document.ScheduleDateTime.HasValue)
                {
                    // Convert from client time to server time since that the time stored on server.
                    document.ScheduleDateTime = document.ScheduleDateTime.Value.ToServerTime();
                }
            }

            // Sent under the signed-in user's email and password. Subject and body travel inside
            // the cover page details rather than as separate arguments.
            FaxResult result = fax.SendFax(identity.FMIdentity.Email, identity.Password, recipients, uploadedDocuments, coverpageDetails, document.Priority, document.Resolution, document.Schedule, document.BillingCode, document.ScheduleDateTime);

            // The temporary token file is removed only after a successful send, so after a failure
            // it stays on disk and the user can retry.
            if (result.Success && !string.IsNullOrEmpty(fileNamesTempStorage))
            {
                // Delete any temp file used.
                UploadDirectory.DeleteFile(fileNamesTempStorage);
            }

            return GetJson(result.Success, result);
        }

        /// <summary>
        /// Checks if user has supplied any fax body, subject and attachment files.
        /// </summary>
        /// <param name="document">Fax document.</param>
        /// <param name="uploadedDocuments">List of attachments.</param>
        /// <returns>True if has either coverpage body, subject or attachments, false otherwise.</returns>
        private static bool HasNoBodyOrAttachmentFile(ClientSendFaxModel document, List<FileData> uploadedDocuments)
        {
            if (!document.UseCoverPage)
            {
                return false;
            }

            if (!string.IsNullOrEmpty(document.Subject))
            {
                return false;
            }

            if (!string.IsNullOrEmpty(document.Body))
            {
                return false;
            }

            if (uploadedDocuments == null || uploadedDocuments.Count == 0)
            {
                return true;
            }

            return false;
        }

        [HttpPost]
        public JsonResult SendSms(ClientSendSMSModel document)
        {
            SMS sms = new SMS(ConfigManager.SmsWSAPI, Logger.Instance);

            if (string.IsNullOrEmpty(document.To))
            {
                return GetJson(false, new FaxResult() { Error = ErrorCode.RecipientMissing });
            }

            if (string.IsNullOrEmpty(document.To))
            {
                return GetJson(false, new FaxResult() { Error = ErrorCode.RecipientMissing });
            }

            string[] recipients = document.To.Split(',');

            for (int i = 0; i < recipients.Length; i++)
            {
                recipients[i] = CleanPhoneNumber(recipients[i]);
                if (!ValidationHelper.IsValidPhoneNumber(recipients[i]))
                {
                    return GetJson(false, new FaxResult() { Error = ErrorCode.InvalidFaxDestinationNumber });
                }
            }

            // Sent as the signed-in user with the cleaned recipient array. The service's success
            // flag and result are returned as they come back.
            FaxResult result = sms.SendSMS(SessionHelper.AuthenticatedUser.FMIdentity.Email, SessionHelper.AuthenticatedUser.Password, recipients, document.Message);
            return GetJson(result.Success, result);
        }

        public JsonResult GetRecipients(bool? hasExchange = null)
        {
            var contacts = new List<AddressBookModel>();
            var identity = SessionHelper.AuthenticatedUser;
            List<AddressBookContactModel> iabContacts = new List<AddressBookContactModel>();
            try
            {
                var iabPersonalContacts = WCFClient.GetPersonalAddressBookContacts(identity.FMIdentity.Guid);
                var iabSharedContacts = WCFClient.GetSharedAddressBookContacts(identity.FMIdentity.Guid);

                iabContacts.AddRange(ContactToAbContact(iabPersonalContacts, AddressBookContactType.FmPrivate));
                iabContacts.AddRange(ContactToAbContact(iabSharedContacts, AddressBookContactType.FmShared));
            }
            catch (Exception ex)
            {
                Logger.Instance.Error("Custom", ex);
            }

            try
            {
                // An explicit value from the client replaces the session-cached flag. Passing
                // false therefore also stops later HasExchange reads from querying the service in
                // this session.
                if (hasExchange.HasValue)
                {
                    Session[hasExchangeIdentifier] = hasExchange;
                }

                // An explicit true skips the HasExchange lookup. Otherwise the cached flag, or a
                // first-time service check, decides whether Exchange contacts are fetched.
                if ((hasExchange.HasValue && hasExchange.Value) || this.HasExchange)
                {
                    var abExchangeContacts = WCFClient.GetExchangeAddressBookContacts(identity.FMIdentity.Name, identity.Password, identity.FMIdentity.Email);
                    iabContacts.AddRange(ContactToAbContact(abExchangeContacts, AddressBookContactType.ExchangePrivate));
                }
            }
            catch (Exception ex)
            {
                Logger.Instance.Error("Exchange", ex);
            }

            contacts = ContactToAddressBook(iabContacts);

            return GetJson(true, contacts);
        }

        public JsonResult SaveRecipient(AddressBookContactModel contact)
        {
            if (string.IsNullOrWhiteSpace(contact.FullName))
            {
                return GetJson(false, "ContactIdentification");
            }

            if (string.IsNullOrEmpty(contact.MobileNumber) && string.IsNullOrEmpty(contact.FaxNumber))
            {
                return GetJson(false, "MobFaxNeeded");
            }

            if (!string.IsNullOrEmpty(contact.FaxNumber) && !ValidationHelper.IsValidPhoneNumber(contact.FaxNumber))
            {
                return GetJson(false, "FaxInvalid");
            }

            if (!string.IsNullOrEmpty(contact.MobileNumber) && !ValidationHelper.IsValidPhoneNumber(contact.MobileNumber))
            {
                return GetJson(false, "MobInvalid");
            }

            if (!string.IsNullOrEmpty(contact.PhoneNumber) && !ValidationHelper.IsValidPhoneNumber(contact.PhoneNumber))
            {
                return GetJson(false, "PhoneInvalid");
            }

            var identity = SessionHelper.AuthenticatedUser;

            bool result = false;
            IContact iabContact = AddressBookToContact(contact);

            // An empty Id marks a new contact. A new FmPrivate contact goes to the personal book,
            // and every other type is added to the shared book.
            if (String.IsNullOrEmpty(contact.Id))
            {
                // Add new contact
                if (contact.ContactType == AddressBookContactType.FmPrivate)
                {
                    result = WCFClient.AddPersonalAddressBookContact(identity.FMIdentity.Guid, iabContact);
                }
                else
                {
                    result = WCFClient.AddSharedAddressBookContact(identity.FMIdentity.Guid, iabContact);
                }
            }
            else
            {
                // Updates are routed by contact type. An Exchange contact is updated only when the
                // session has Exchange, and any other case leaves result false and returns
                // UpdateFail.
                if (contact.ContactType == AddressBookContactType.FmPrivate)
                {
                    result = WCFClient.UpdatePersonalAddressBookContact(identity.FMIdentity.Guid, iabContact);
                }
                else if (contact.ContactType == AddressBookContactType.FmShared)
                {
                    result = WCFClient.UpdateSharedAddressBookContact(identity.FMIdentity.Guid, iabContact);
                }
                else if (contact.ContactType == AddressBookContactType.ExchangePrivate && this.HasExchange)
                {
                    result = WCFClient.UpdateExchangeAddressBookContact(identity.FMIdentity.Name, identity.Password, identity.FMIdentity.Email, iabContact);
                }

                if (!result)
                {
                    return GetJson(false, "UpdateFail");
                }
            }

            // On success the reply is the full refreshed grouped address book, so the client can
            // redraw its list. GetRecipients is called without an Exchange flag, so it relies on
            // the session cache.
            if (result)
            {
                return GetRecipients();
            }

            return GetJson(false, "AddFailed");
        }

        public JsonResult DeleteRecipient(DeleteContactModel contact)
        {
            var identity = SessionHelper.AuthenticatedUser;

            bool result = false;
            if (contact.ContactType == AddressBookContactType.FmPrivate)
            {
                result = WCFClient.DeletePersonalAddressBookContact(identity.FMIdentity.Guid, contact.Id);
            }
            else if (contact.ContactType == AddressBookContactType.FmShared)
            {
                result = WCFClient.DeleteSharedAddressBookContact(identity.FMIdentity.Guid, contact.Id);
            }
            else if (contact.ContactType == AddressBookContactType.ExchangePrivate && this.HasExchange)
            {
                result = WCFClient.DeleteExchangeAddressBookContact(identity.FMIdentity.Name, identity.Password, identity.FMIdentity.Email, contact.Id);
            }

            if (result)
            {
                return GetRecipients();
            }

            return GetJson(false, "DeleteFailed");
        }

        public JsonResult DeleteRecipients(string contacts)
        {
            var identity = SessionHelper.AuthenticatedUser;

            bool result = false;
            if (!string.IsNullOrEmpty(contacts))
            {
                try
                {
                    var tempContacts = JsonConvert.DeserializeObject<List<DeleteContactModel>>(contacts);
                    // An empty array starts result at false, so nothing counts as deleted and
                    // DeleteFailed is returned.
                    result = tempContacts.Count > 0;
                    foreach (DeleteContactModel contact in tempContacts)
                    {
                        // Every contact must be deleted for the whole deletion to succeed.
                        bool deleted = false;
                        if (contact.ContactType == AddressBookContactType.FmPrivate)
                        {
                            deleted = WCFClient.DeletePersonalAddressBookContact(identity.FMIdentity.Guid, contact.Id);
                        }
                        else if (contact.ContactType == AddressBookContactType.FmShared)
                        {
                            deleted = WCFClient.DeleteSharedAddressBookContact(identity.FMIdentity.Guid, contact.Id);
                        }
                        else if (contact.ContactType == AddressBookContactType.ExchangePrivate && this.HasExchange)
                        {
                            deleted = WCFClient.DeleteExchangeAddressBookContact(identity.FMIdentity.Name, identity.Password, identity.FMIdentity.Email, contact.Id);
                        }
                        // A failed delete clears result but the loop goes on, so the remaining
                        // contacts are still deleted. For example, with three contacts where the
                        // second fails, the first and third are removed and DeleteFailed is
                        // returned.
                        result &= deleted;
                    }

                    if (result)
                    {
                        return GetRecipients();
                    }
                }
                catch (Exception ex)
                {
                    Logger.Instance.Error("Client::DeleteRecipients: Failed To DeserializeObject Contacts: " + ex);
                }
            }

            return GetJson(false, "DeleteFailed");
        }

        /// <summary>
        /// Uploads all files.
        /// </summary>
        /// <param name="filenames">List of file names to upload.</param>
        /// <param name="files">Uploaded files.</param>
        /// <param name="preUploadDocuments">Any temp storage used to store these files.</param>
        /// <returns>List files data to send with fax.</returns>
        private List<FileData> UploadHelper(List<string> filenames, HttpFileCollectionBase files, out string preUploadDocuments)
        {
            List<FileData> documents = new List<FileData>(filenames.Count);
            preUploadDocuments = string.Empty;
            for (int i = 0; i < filenames.Count; i++)
            {
                if (files[filenames[i]] != null)
                {
                    var file = files[filenames[i]];

                    // The buffer is sized from ContentLength and filled from the start of the
                    // uploaded stream.
                    byte[] fileContent = new byte[file.ContentLength];
                    file.InputStream.Read(fileContent, 0, file.ContentLength);
                    documents.Add(new FileData() { Filename = file.FileName, Data = fileContent });
                }
                else if (IsPlainFileName(filenames[i]))
                {
                    string file = filenames[i] + ClientPrinterController.Extension;

                    // Read previous file used to store on disk.
                    byte[] document = UploadDirectory.ReadFile(file);
                    if (document != null)
                    {
                        documents.Add(new FileData() { Filename = file, Data = document });
                        preUploadDocuments = file;
                    }
                }
            }

            return documents;
        }

        private static bool IsPlainFileName(string name)
        {
            return !string.IsNullOrEmpty(name)
                && name.IndexOfAny(Path.GetInvalidFileNameChars()) < 0
                && name != "."
                && name != "..";
        }

        private string CleanPhoneNumber(string number)
        {
            number = number.Trim();

            int i = number.IndexOf('<');
            if (i >= 0)
            {
                number = number.Substring(i + 1);
                if (number.EndsWith(">"))
                {
                    number = number.Substring(0, number.Length - 1);
                }
            }
            return number.Trim();
        }

        private List<AddressBookContactModel> ContactToAbContact(IList<IContact> contacts, AddressBookContactType type)
        {
            List<AddressBookContactModel> returnContacts = new List<AddressBookContactModel>();
            if (contacts == null)
            {
                return returnContacts;
            }

            bool canEditBasedOnRole = SessionHelper.AuthenticatedUser.IsInRole(FMPermissions.AllowAddressBookEdit);

            foreach (IContact contact in contacts)
            {
                // Exchange ids have every '+' and '=' removed before they are used as the model
                // Id.
                if (type == AddressBookContactType.ExchangePrivate || type == AddressBookContactType.ExchangePublic)
                {
                    contact.Id = contact.Id.Replace("+", "");
                    contact.Id = contact.Id.Replace("=", "");
                }

                var iabContact = new AddressBookContactModel()
                {
                    Company = contact.Company,
                    Department = contact.Department,
                    FirstName = contact.FirstName,
                    LastName = contact.LastName,
                    Id = contact.Id,
                    MobileNumber = contact.MobileNumber,
                    ContactType = type
                };

                // Exchange can't be edited.
                if (type != AddressBookContactType.ExchangePrivate)
                {
                    // If FM local or if owner or has permission can edit.
                    if (type == AddressBookContactType.FmPrivate || contact.Owner || canEditBasedOnRole)
                    {
                        iabContact.CanEdit = true;
                    }
                    else
                    {
                        iabContact.CanEdit = false;
                    }
                }
                else
                {
                    iabContact.CanEdit = false;
                }

                // Only the first email address is carried over. This assumes Email is a non-null
                // list.
                if (contact.Email.Count > 0)
                {
                    iabContact.Email = contact.Email[0];
                }

                // The fax number is picked by priority Directory, then Work, then Main, and stays
                // unset if none is present.
                if (contact.FaxNumbers.ContainsKey(FaxTypes.Directory))
                {
                    iabContact.FaxNumber = contact.FaxNumbers[FaxTypes.Directory];
                }
                else if (contact.FaxNumbers.ContainsKey(FaxTypes.Work))
                {
                    iabContact.FaxNumber = contact.FaxNumbers[FaxTypes.Work];
                }
                else if (contact.FaxNumbers.ContainsKey(FaxTypes.Main))
                {
                    iabContact.FaxNumber = contact.FaxNumbers[FaxTypes.Main];
                }

                // Check if contains any Numbers.
                if (contact.PhoneNumbers != null && contact.PhoneNumbers.Count > 0)
                {
                    // The phone number is picked in the order WorkMobile, Mobile, Home, Work,
                    // Office, Directory, HomeWork, and the first type present wins.
                    if (contact.PhoneNumbers.ContainsKey(PhoneTypes.WorkMobile))
                    {
                        // Always use work mobile if exists.
                        iabContact.PhoneNumber = contact.PhoneNumbers[PhoneTypes.WorkMobile];
                    }
                    else if (contact.PhoneNumbers.ContainsKey(PhoneTypes.Mobile))
                    {
                        iabContact.PhoneNumber = contact.PhoneNumbers[PhoneTypes.Mobile];
                    }
                    else if (contact.PhoneNumbers.ContainsKey(PhoneTypes.Home))
                    {
                        iabContact.PhoneNumber = contact.PhoneNumbers[PhoneTypes.Home];
                    }
                    else if (contact.PhoneNumbers.ContainsKey(PhoneTypes.Work))
                    {
                        iabContact.PhoneNumber = contact.PhoneNumbers[PhoneTypes.Work];
                    }
                    else if (contact.PhoneNumbers.ContainsKey(PhoneTypes.Office))
                    {
                        iabContact.PhoneNumber = contact.PhoneNumbers[PhoneTypes.Office];
                    }
                    else if (contact.PhoneNumbers.ContainsKey(PhoneTypes.Directory))
                    {
                        iabContact.PhoneNumber = contact.PhoneNumbers[PhoneTypes.Directory];
                    }
                    else if (contact.PhoneNumbers.ContainsKey(PhoneTypes.HomeWork))
                    {
                        iabContact.PhoneNumber = contact.PhoneNumbers[PhoneTypes.HomeWork];
                    }
                }
                returnContacts.Add(iabContact);
            }

            return returnContacts;
        }

        private List<AddressBookModel> ContactToAddressBook(List<AddressBookContactModel> list)
        {
            var contacts = new List<AddressBookModel>();

            if (list != null && list.Count > 0)
            {
                list = list.OrderBy(o => o.FullName).ToList();

                AddressBookModel current = null;
                foreach (var item in list)
                {
                    if (item.FirstName != null && item.FirstName != string.Empty)
                    {
                        if (current == null)
                        {
                            current = new AddressBookModel() { GroupName = char.ToUpperInvariant(item.FirstName[0]) };
                        }
                        else if (char.ToUpperInvariant(current.GroupName) != char.ToUpperInvariant(item.FirstName[0]))
                        {
                            contacts.Add(current);
                            current = new AddressBookModel() { GroupName = item.FirstName.ToUpperInvariant()[0] };
                        }
                        current.Contacts.Add(item);
                    }
                }

                // The last open group is added after the loop, because groups are otherwise added
                // only when the next letter starts.
                if (current != null)
                {
                    contacts.Add(current);
                }
            }

            return contacts;
        }

        private bool HasExchange
        {
            get
            {
                var identity = SessionHelper.AuthenticatedUser;
                var storedValue = Session[hasExchangeIdentifier];

                if (storedValue != null)
                {
                    return (bool)storedValue;
                }

                try
                {
                    if (string.IsNullOrEmpty(identity.FMIdentity.Email))
                    {
                        Logger.Instance.Warn("HasExchange FMIdentity.Email Is NUll OR Empty for username: {0}", identity.Username);
                        return false;
                    }

                    bool hasExchange = WCFClient.HasExchange(identity.FMIdentity.Name, identity.Password, identity.FMIdentity.Email);
                    LANDETRO.FaxMaker.Portal.UI.Other.Logger.Instance.Info("HasExchange Completed: " + hasExchange);
                    Session[hasExchangeIdentifier] = hasExchange;
                    return hasExchange;
                }
                catch (Exception ex)
                {
                    Logger.Instance.Error("HasExchange", ex);
                    Session[hasExchangeIdentifier] = false;
                    return false;
                }
            }
        }

        private IContact AddressBookToContact(AddressBookContactModel contact)
        {
            return new Contact()
                    {
                        Id = contact.Id,
                        FirstName = contact.FirstName,
                        LastName = contact.LastName,
                        Company = contact.Company,
                        Department = contact.Department,
                        Email = new List<string>() { contact.Email },
                        MobileNumber = contact.MobileNumber,
                        PhoneNumbers = new Dictionary<PhoneTypes, string>() { { PhoneTypes.WorkMobile, contact.PhoneNumber } },
                        FaxNumbers = new Dictionary<FaxTypes, string>() { { FaxTypes.Directory, contact.FaxNumber } }
                    };
        }
    }
}
