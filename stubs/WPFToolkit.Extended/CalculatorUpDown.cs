// Stand-in for the Extended WPF Toolkit's CalculatorUpDown: a text box holding a decimal amount.
using System.Windows;
using System.Windows.Controls;

namespace Xceed.Wpf.Toolkit
{
    public class CalculatorUpDown : TextBox
    {
        private decimal? value;
        private bool settingText = false;

        /// <summary>
        /// Whether the calculator popup is open; the stand-in has no popup.
        /// </summary>
        public bool IsOpen { get; set; }

        public event RoutedPropertyChangedEventHandler<object> ValueChanged;

        /// <summary>
        /// The amount, kept in step with Text: null shows "", and text that is no number gives null.
        /// </summary>
        public decimal? Value
        {
            get { return value; }
            set
            {
                settingText = true;
                Text = value == null ? "" : value.Value.ToString();
                settingText = false;
                ChangeValue(value);
            }
        }

        protected override void OnTextChanged(TextChangedEventArgs e)
        {
            base.OnTextChanged(e);
            if (!settingText)
            {
                decimal d;
                ChangeValue(decimal.TryParse(Text, out d) ? (decimal?)d : null);
            }
        }

        private void ChangeValue(decimal? newValue)
        {
            decimal? oldValue = value;
            value = newValue;
            if (oldValue != newValue && ValueChanged != null)
            {
                ValueChanged(this, new RoutedPropertyChangedEventArgs<object>(oldValue, newValue));
            }
        }
    }
}
