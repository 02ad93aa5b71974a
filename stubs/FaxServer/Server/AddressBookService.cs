// Stand-in fax server: its address book service (filled by the address book's issue).
using System;
using LANDETRO.FaxMaker.AddressBook;

namespace FaxServer
{
    public class AddressBookService : IAddressBook
    {
        public Contact[] GetPersonalAddressBookContacts(string userId)
        {
            throw new NotImplementedException();
        }

        public bool AddPersonalAddressBookContact(string userId, Contact contact)
        {
            throw new NotImplementedException();
        }

        public bool UpdatePersonalAddressBookContact(string userId, Contact contact)
        {
            throw new NotImplementedException();
        }

        public bool DeletePersonalAddressBookContact(string userId, string contactId)
        {
            throw new NotImplementedException();
        }

        public Contact[] GetSharedAddressBookContacts(string userId)
        {
            throw new NotImplementedException();
        }

        public bool AddSharedAddressBookContact(string userId, Contact contact)
        {
            throw new NotImplementedException();
        }

        public bool UpdateSharedAddressBookContact(string userId, Contact contact)
        {
            throw new NotImplementedException();
        }

        public bool DeleteSharedAddressBookContact(string userId, string contactId)
        {
            throw new NotImplementedException();
        }

        public bool HasExchange(string username, string password, string email)
        {
            throw new NotImplementedException();
        }

        public Contact[] GetExchangeAddressBookContacts(string username, string password, string email)
        {
            throw new NotImplementedException();
        }

        public bool AddExchangeAddressBookContact(string username, string password, string email, Contact contact)
        {
            throw new NotImplementedException();
        }

        public bool UpdateExchangeAddressBookContact(string username, string password, string email, Contact contact)
        {
            throw new NotImplementedException();
        }

        public bool DeleteExchangeAddressBookContact(string username, string password, string email, string contactId)
        {
            throw new NotImplementedException();
        }
    }
}
