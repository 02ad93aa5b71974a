// Stand-in for the fax server's address book contract; the stand-in server implements it.
namespace LANDETRO.FaxMaker.AddressBook
{
    public interface IAddressBook
    {
        Contact[] GetPersonalAddressBookContacts(string userId);

        bool AddPersonalAddressBookContact(string userId, Contact contact);

        bool UpdatePersonalAddressBookContact(string userId, Contact contact);

        bool DeletePersonalAddressBookContact(string userId, string contactId);

        Contact[] GetSharedAddressBookContacts(string userId);

        bool AddSharedAddressBookContact(string userId, Contact contact);

        bool UpdateSharedAddressBookContact(string userId, Contact contact);

        bool DeleteSharedAddressBookContact(string userId, string contactId);

        bool HasExchange(string username, string password, string email);

        Contact[] GetExchangeAddressBookContacts(string username, string password, string email);

        bool AddExchangeAddressBookContact(string username, string password, string email, Contact contact);

        bool UpdateExchangeAddressBookContact(string username, string password, string email, Contact contact);

        bool DeleteExchangeAddressBookContact(string username, string password, string email, string contactId);
    }
}
