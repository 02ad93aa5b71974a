/*
 * Declares RealmWorldCatalog, a class with no members, in Portal.UI.
 */
using Portal.Core;

namespace Portal.UI
{
    public class RealmWorldCatalog
    {
    }
}
