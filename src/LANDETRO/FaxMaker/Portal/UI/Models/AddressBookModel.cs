/*
 * Plain data holders for an address book: contacts collected under a single-character group name,
 * the fields of one contact, and the id-and-type pair that identifies a contact to delete.
 */
using System.Collections.Generic;

namespace LANDETRO.FaxMaker.Portal.UI.Models
{
    public class AddressBookModel
    {
        public AddressBookModel()
        {
            // Starts with an empty list so contacts can be added straight away without a null
            // check.
            Contacts = new List<AddressBookContactModel>();
        }

        /// <summary>
        /// Index name
        /// </summary>
        public char GroupName { get; set; }

        /// <summary>
        /// Contacts
        /// </summary>
        public List<AddressBookContactModel> Contacts { get; set; }
    }

    public class DeleteContactModel
    {
        public string Id { get; set; }
        public AddressBookContactType ContactType { get; set; }
    }

    public class AddressBookContactModel
    {
        public string Id { get; set; }

        public string FirstName { get; set; }
        public string LastName { get; set; }
        /// <summary>
        /// Built on every read with one space between the parts; a null part becomes empty, so
        /// FirstName "Ana" with LastName null gives "Ana " with a trailing space.
        /// </summary>
        public string FullName { get { return string.Format("{0} {1}", FirstName, LastName); } }
        public string Company { get; set; }
        public string Department { get; set; }
        public string Email { get; set; }
        public string PhoneNumber { get; set; }
        public string FaxNumber { get; set; }
        public string MobileNumber { get; set; }
        public AddressBookContactType ContactType { get; set; }

        public bool CanEdit { get; set; }
    }
}
