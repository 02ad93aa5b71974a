// Stand-in fax server: its address book service. Each user of the store keeps personal contacts,
// all users share one address book, and a user that data.json marks with "exchange" also reaches
// the contacts of a mailbox on the mail server (ExchangeContacts, seeded from data.json).
using System;
using System.Collections.Generic;
using System.Linq;
using LANDETRO.FaxMaker.AddressBook;
using LANDETRO.FaxMaker.UserManagement;

namespace FaxServer
{
    public class AddressBookService : IAddressBook
    {
        public Contact[] GetPersonalAddressBookContacts(string userId)
        {
            lock (Store.Current)
            {
                User user = Store.Current.FindUserById(userId);
                return user == null ? new Contact[0] : user.Contacts.Select(c => Fill(new Contact { Id = c.Id, Owner = true }, c)).ToArray();
            }
        }

        public bool AddPersonalAddressBookContact(string userId, Contact contact)
        {
            lock (Store.Current)
            {
                User user = Store.Current.FindUserById(userId);
                return user != null && Add(user.Contacts, new Contact(), contact);
            }
        }

        public bool UpdatePersonalAddressBookContact(string userId, Contact contact)
        {
            lock (Store.Current)
            {
                User user = Store.Current.FindUserById(userId);
                return user != null && Update(user.Contacts.Find(c => c.Id == contact.Id), contact);
            }
        }

        public bool DeletePersonalAddressBookContact(string userId, string contactId)
        {
            lock (Store.Current)
            {
                User user = Store.Current.FindUserById(userId);
                return user != null && user.Contacts.RemoveAll(c => c.Id == contactId) > 0;
            }
        }

        public Contact[] GetSharedAddressBookContacts(string userId)
        {
            lock (Store.Current)
            {
                return Store.Current.SharedContacts.Select(c => Fill(new Contact { Id = c.Id, Owner = c.OwnerId == userId }, c)).ToArray();
            }
        }

        public bool AddSharedAddressBookContact(string userId, Contact contact)
        {
            lock (Store.Current)
            {
                return Store.Current.FindUserById(userId) != null && Add(Store.Current.SharedContacts, new SharedContact { OwnerId = userId }, contact);
            }
        }

        public bool UpdateSharedAddressBookContact(string userId, Contact contact)
        {
            lock (Store.Current)
            {
                SharedContact shared = Store.Current.SharedContacts.Find(c => c.Id == contact.Id);
                return shared != null && MayEdit(userId, shared) && Update(shared, contact);
            }
        }

        public bool DeleteSharedAddressBookContact(string userId, string contactId)
        {
            lock (Store.Current)
            {
                SharedContact shared = Store.Current.SharedContacts.Find(c => c.Id == contactId);
                return shared != null && MayEdit(userId, shared) && Store.Current.SharedContacts.Remove(shared);
            }
        }

        public bool HasExchange(string username, string password, string email)
        {
            lock (Store.Current)
            {
                return FindMailbox(password, email) != null;
            }
        }

        public Contact[] GetExchangeAddressBookContacts(string username, string password, string email)
        {
            lock (Store.Current)
            {
                User user = FindMailbox(password, email);
                return user == null ? new Contact[0] : user.ExchangeContacts.Select(c => Fill(new Contact { Id = c.Id, Owner = true }, c)).ToArray();
            }
        }

        public bool AddExchangeAddressBookContact(string username, string password, string email, Contact contact)
        {
            lock (Store.Current)
            {
                User user = FindMailbox(password, email);
                return user != null && Add(user.ExchangeContacts, new Contact(), contact);
            }
        }

        public bool UpdateExchangeAddressBookContact(string username, string password, string email, Contact contact)
        {
            lock (Store.Current)
            {
                User user = FindMailbox(password, email);
                return user != null && Update(user.ExchangeContacts.Find(c => c.Id == contact.Id), contact);
            }
        }

        public bool DeleteExchangeAddressBookContact(string username, string password, string email, string contactId)
        {
            lock (Store.Current)
            {
                User user = FindMailbox(password, email);
                return user != null && user.ExchangeContacts.RemoveAll(c => c.Id == contactId) > 0;
            }
        }

        /// <summary>
        /// The user whose mailbox the mail server opens for this e-mail and password; null if none.
        /// </summary>
        private static User FindMailbox(string password, string email)
        {
            User user = string.IsNullOrEmpty(email) ? null : Store.Current.FindUser(email, password);
            return user != null && user.Exchange ? user : null;
        }

        /// <summary>
        /// The one who added a shared contact may change it, and so may a user allowed to edit the address book.
        /// </summary>
        private static bool MayEdit(string userId, SharedContact contact)
        {
            User user = Store.Current.FindUserById(userId);
            return user != null && (contact.OwnerId == userId || user.Permissions.Contains(FMPermissions.AllowAddressBookEdit));
        }

        private static bool Add<T>(List<T> contacts, T added, Contact contact) where T : Contact
        {
            added.Id = Guid.NewGuid().ToString("N");
            contacts.Add(Fill(added, contact));
            return true;
        }

        private static bool Update(Contact stored, Contact contact)
        {
            if (stored == null)
            {
                return false;
            }
            Fill(stored, contact);
            return true;
        }

        /// <summary>
        /// Copies the details of a contact, not its id, so that no caller holds the store's lists.
        /// </summary>
        private static T Fill<T>(T target, Contact source) where T : Contact
        {
            target.FirstName = source.FirstName;
            target.LastName = source.LastName;
            target.Company = source.Company;
            target.Department = source.Department;
            target.MobileNumber = source.MobileNumber;
            target.Email = new List<string>(source.Email ?? new List<string>());
            target.PhoneNumbers = new Dictionary<PhoneTypes, string>(source.PhoneNumbers ?? new Dictionary<PhoneTypes, string>());
            target.FaxNumbers = new Dictionary<FaxTypes, string>(source.FaxNumbers ?? new Dictionary<FaxTypes, string>());
            return target;
        }
    }

    /// <summary>
    /// A contact of the shared address book, with the user who added it.
    /// </summary>
    public class SharedContact : Contact
    {
        public string OwnerId { get; set; }
    }
}
