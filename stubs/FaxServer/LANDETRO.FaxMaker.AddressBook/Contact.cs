// Stand-in for the fax server's address book library: a contact and its number kinds.
using System.Collections.Generic;

namespace LANDETRO.FaxMaker.AddressBook
{
    public enum FaxTypes
    {
        Directory = 1,
        Work = 2,
        Main = 3
    }

    public enum PhoneTypes
    {
        WorkMobile = 1,
        Mobile = 2,
        Home = 3,
        Work = 4,
        Office = 5,
        Directory = 6,
        HomeWork = 7
    }

    public interface IContact
    {
        string Id { get; set; }

        string FirstName { get; }

        string LastName { get; }

        string Company { get; }

        string Department { get; }

        IList<string> Email { get; }

        string MobileNumber { get; }

        IDictionary<PhoneTypes, string> PhoneNumbers { get; }

        IDictionary<FaxTypes, string> FaxNumbers { get; }

        /// <summary>
        /// Whether the user asking is the one who added this shared contact.
        /// </summary>
        bool Owner { get; }
    }

    public class Contact : IContact
    {
        public string Id { get; set; }

        public string FirstName { get; set; }

        public string LastName { get; set; }

        public string Company { get; set; }

        public string Department { get; set; }

        public IList<string> Email { get; set; }

        public string MobileNumber { get; set; }

        public IDictionary<PhoneTypes, string> PhoneNumbers { get; set; }

        public IDictionary<FaxTypes, string> FaxNumbers { get; set; }

        public bool Owner { get; set; }
    }
}
