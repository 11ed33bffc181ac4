// Stand-in for Syncfusion SfNumericUpDown (Syncfusion.SfNumericUpDown.XForms): an Entry showing
// Value; a number entered becomes Value (kept within Minimum..Maximum, rounded to
// MaximumDecimalDigits), which a two-way binding hands back converted to the source's type.
using System;
using System.Globalization;
using Xamarin.Forms;

namespace Syncfusion.SfNumericUpDown.XForms
{
    public enum ParsingMode { Double, Decimal, Long }

    public class SfNumericUpDown : ContentView
    {
        public static readonly BindableProperty ValueProperty = BindableProperty.Create(nameof(Value), typeof(object), typeof(SfNumericUpDown), 0d, BindingMode.TwoWay, propertyChanged: (b, o, n) => ((SfNumericUpDown)b).ShowValue());

        readonly Entry entry = new Entry { Keyboard = Keyboard.Numeric };
        bool entering;

        public SfNumericUpDown()
        {
            entry.TextChanged += (s, e) => Enter(e.NewTextValue);
            entry.Unfocused += (s, e) => ShowValue();
            Content = entry;
            ShowValue();
        }

        public object Value { get => GetValue(ValueProperty); set => SetValue(ValueProperty, value); }
        public double Minimum { get; set; } = double.MinValue;
        public double Maximum { get; set; } = double.MaxValue;
        public int MaximumDecimalDigits { get; set; } = 2;
        /// <summary>
        /// StepValue and ParsingMode are never read: there are no up and down buttons and an
        /// entered number always becomes a double, while the real control steps Value by StepValue
        /// and parses it as ParsingMode says.
        /// </summary>
        public double StepValue { get; set; } = 1;
        public ParsingMode ParsingMode { get; set; } = ParsingMode.Double;
        public bool AllowNull { get; set; }
        public string Watermark { get => entry.Placeholder; set => entry.Placeholder = value; }

        void Enter(string text)
        {
            if (entering)
                return;
            entering = true;
            if (string.IsNullOrWhiteSpace(text))
            {
                if (AllowNull)
                    Value = null;
            }
            else if (double.TryParse(text, NumberStyles.Float, CultureInfo.CurrentCulture, out var number)
                || double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out number))
            {
                number = Math.Max(Minimum, Math.Min(Maximum, number));
                Value = Math.Round(number, Math.Max(0, Math.Min(15, MaximumDecimalDigits)), MidpointRounding.AwayFromZero);
            }
            entering = false;
        }

        // The entry shows Value unless the change came from typing into it.
        void ShowValue()
        {
            if (entering)
                return;
            entering = true;
            entry.Text = Value == null ? "" : Convert.ToDouble(Value, CultureInfo.InvariantCulture).ToString("0." + new string('#', Math.Max(0, MaximumDecimalDigits)), CultureInfo.CurrentCulture);
            entering = false;
        }
    }
}
