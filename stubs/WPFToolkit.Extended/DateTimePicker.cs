// Stand-in for the Extended WPF Toolkit's DateTimePicker: a text box holding a date and time.
using System;
using System.Windows.Controls;

namespace Xceed.Wpf.Toolkit
{
    public class DateTimePicker : TextBox
    {
        /// <summary>
        /// The date in the box, or null when it holds no date.
        /// </summary>
        public DateTime? Value
        {
            get
            {
                DateTime d;
                return DateTime.TryParse(base.Text, out d) ? (DateTime?)d : null;
            }
            set { base.Text = value == null ? "" : value.Value.ToString("yyyy-MM-dd HH:mm:ss"); }
        }

        /// <summary>
        /// The date as shown, null while no date is set.
        /// </summary>
        public new string Text
        {
            get { return Value == null ? null : base.Text; }
            set { base.Text = value; }
        }
    }
}
