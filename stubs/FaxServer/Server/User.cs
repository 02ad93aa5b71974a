// Stand-in fax server: a user as data.json gives it, with what the user changes at run time.
using System.Collections.Generic;
using System.Linq;
using LANDETRO.FaxMaker.AddressBook;
using LANDETRO.FaxMaker.Settings;
using LANDETRO.FaxMaker.UserManagement;

namespace FaxServer
{
    public class User
    {
        public string Id { get; set; }

        public string Name { get; set; }

        public string Password { get; set; }

        public string Email { get; set; }

        public string Language { get; set; }

        public List<FMPermissions> Permissions { get; set; }

        /// <summary>
        /// The token of the last password reset mail, until it is used.
        /// </summary>
        public string PasswordToken { get; set; }

        /// <summary>
        /// The settings the user saved; null until the first save.
        /// </summary>
        public UserSettings Settings { get; set; }

        /// <summary>
        /// The user's personal address book.
        /// </summary>
        public List<Contact> Contacts { get; set; } = new List<Contact>();

        /// <summary>
        /// Whether the user has a mailbox on the mail server, whose contacts are ExchangeContacts.
        /// </summary>
        public bool Exchange { get; set; }

        public List<Contact> ExchangeContacts { get; set; } = new List<Contact>();

        public FMIdentity ToIdentity()
        {
            return new FMIdentity { Guid = Id, Name = Name, Email = Email, Language = Language, Permissions = Permissions.ToList() };
        }
    }
}
