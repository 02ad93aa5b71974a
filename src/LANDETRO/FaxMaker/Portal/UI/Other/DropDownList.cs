using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.Mvc;

namespace LANDETRO.FaxMaker.Portal.UI.Other
{
    /// <summary>
    /// This class is used to simplify managing dropdown type of lists
    /// </summary>
    public class DropDownList
    {
        /// <summary>
        /// All items live here, and Items exposes this same list, so changes made through Items
        /// show up in the list.
        /// </summary>
        readonly List<SelectListItem> selectListItems;

        /// <summary>
        /// Initializes a new instance of the <see cref="DropDownList"/> class.
        /// </summary>
        public DropDownList()
        {
            selectListItems = new List<SelectListItem>();
        }

        /// <summary>
        /// Adds a value pair to the list.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <param name="text">The text.</param>
        /// <param name="isSelected">if set to <c>true</c> [is item selected].</param>
        public void Add(object value, string text, bool isSelected = false)
        {
            SelectListItem item = new SelectListItem();
            // The value is stored as a string. A null value throws here, and later lookups compare
            // against this string.
            item.Value = value.ToString();
            item.Text = text;
            item.Selected = isSelected;
            selectListItems.Add(item);
        }

        /// <summary>
        /// Sets the selected item or the first item if not set.
        /// </summary>
        /// <param name="selectedValue">The selected value.</param>
        public void SetSelectedItem(string selectedValue = null)
        {
            SelectListItem selectedItem = null;

            if (selectedValue != null)
            {
                // The match is an exact, case-sensitive string comparison against the stored
                // value.
                selectedItem = Items.Where(x => x.Value == selectedValue).FirstOrDefault();
                if (selectedItem != null)
                {
                    selectedItem.Selected = true;
                }
            }

            //default - make the first item as the selected one
            if (selectedItem == null)
            {
                if (Items.Count() > 0)
                {
                    Items.First().Selected = true;
                }
            }
        }

        /// <summary>
        /// Gets the items collection.
        /// </summary>
        public IEnumerable<SelectListItem> Items
        {
            get { return selectListItems; }
        }

    }
}
