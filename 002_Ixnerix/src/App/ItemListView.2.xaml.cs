using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace App
{
    public sealed partial class ItemListView : System.Windows.Controls.UserControl, System.Windows.Markup.IComponentConnector
    {
        /// <summary>
        /// Lazy expression which will return an IEnumerable of all TagRows in the tag list
        /// </summary>
        private IEnumerable<TagRow> TagRows
        {
            // Items that are not TagRow yield null instead of being skipped.
            get
            {
                // Re-reads Items on every enumeration, so results follow later list changes.
                foreach (var v in ((System.Collections.IEnumerable)tagListBox.Items))
                    yield return v as TagRow;
            }
        }
    }
}
