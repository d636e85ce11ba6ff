// Stand-in for the Extended WPF Toolkit's CheckComboBox: picking an item in the list checks or
// unchecks it, and the box shows the checked items.
using System.Collections;
using System.Windows.Controls;

namespace Xceed.Wpf.Toolkit
{
    public class CheckComboBox : ComboBox
    {
        private IList selectedItems = new ArrayList();

        public CheckComboBox()
        {
            IsEditable = true;
            IsReadOnly = true;
            IsTextSearchEnabled = false;
        }

        /// <summary>
        /// The checked items; assigning a list checks exactly those items.
        /// </summary>
        public IList SelectedItems
        {
            get { return selectedItems; }
            set
            {
                selectedItems = value;
                base.Text = Text;
            }
        }

        /// <summary>
        /// The checked items' display values joined with ";"; setting "" unchecks all.
        /// </summary>
        public new string Text
        {
            get
            {
                string text = "";
                foreach (object item in selectedItems)
                {
                    if (text != "") text += ";";
                    text += DisplayValue(item);
                }
                return text;
            }
            set
            {
                if (string.IsNullOrEmpty(value))
                {
                    SelectedItems = new ArrayList();
                }
            }
        }

        protected override void OnSelectionChanged(SelectionChangedEventArgs e)
        {
            base.OnSelectionChanged(e);
            object item = SelectedItem;
            if (item == null) return;
            if (selectedItems.Contains(item))
            {
                selectedItems.Remove(item);
            }
            else
            {
                selectedItems.Add(item);
            }
            SelectedItem = null;
            base.Text = Text;
        }

        private string DisplayValue(object item)
        {
            if (string.IsNullOrEmpty(DisplayMemberPath)) return item.ToString();
            return System.Convert.ToString(item.GetType().GetProperty(DisplayMemberPath).GetValue(item, null));
        }
    }
}
