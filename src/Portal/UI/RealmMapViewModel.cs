/*
 * Declares RealmMapViewModel with two constructors, one taking an object argument; neither body
 * does anything.
 */
using System.Text.Json;
using Portal.Core;

namespace Portal.UI
{
    public class RealmMapViewModel
    {
        public RealmMapViewModel()
        {
        }

        public RealmMapViewModel(object param)
        {
        }
    }
}
