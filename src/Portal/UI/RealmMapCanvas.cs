/*
 * Declares RealmMapCanvas, a class with no members, in the Portal.UI namespace.
 */
using System.Windows;
using System.Windows.Controls;
using Portal.Core;

namespace Portal.UI
{
    public class RealmMapCanvas
    {
    }
}
