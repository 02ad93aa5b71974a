namespace LANDETRO.FaxMaker.Portal.UI.Models
{
    /// <summary>
    /// type of contact for address book lookup
    /// </summary>
    public enum AddressBookContactType
    {
        /// <summary>
        /// Where a contact comes from and whether it is private or shared; the order gives
        /// FmPrivate the default value 0.
        /// </summary>
        FmPrivate,
        FmShared,
        ExchangePrivate,
        ExchangePublic
    }
}
