// Stand-in for Syncfusion pickers (Syncfusion.SfPicker.XForms, Syncfusion.XForms.Pickers): while
// IsOpen, shows the header text, a plain Xamarin.Forms picker and OK / Cancel buttons.
using System;
using System.Windows.Input;
using Syncfusion.XForms.Pickers;
using Xamarin.Forms;

namespace Syncfusion.SfPicker.XForms
{
    /// <summary>Dialog frame shared by the pickers: header, body, footer.</summary>
    public abstract class SfPicker : ContentView
    {
        public static readonly BindableProperty IsOpenProperty = BindableProperty.Create(nameof(IsOpen), typeof(bool), typeof(SfPicker), false, BindingMode.TwoWay, propertyChanged: (b, o, n) => ((SfPicker)b).panel.IsVisible = (bool)n);
        public static readonly BindableProperty HeaderTextProperty = BindableProperty.Create(nameof(HeaderText), typeof(string), typeof(SfPicker), null);
        public static readonly BindableProperty ShowFooterProperty = BindableProperty.Create(nameof(ShowFooter), typeof(bool), typeof(SfPicker), true, propertyChanged: (b, o, n) => ((SfPicker)b).footer.IsVisible = (bool)n);
        public static readonly BindableProperty OkCommandProperty = BindableProperty.Create(nameof(OkCommand), typeof(ICommand), typeof(SfPicker), null);
        /// <summary>
        /// Stored only: the picker always shows inline. In Syncfusion, Dialog mode opens the picker
        /// as a popup.
        /// </summary>
        public static readonly BindableProperty PickerModeProperty = BindableProperty.Create(nameof(PickerMode), typeof(PickerMode), typeof(SfPicker), PickerMode.Default);

        readonly StackLayout panel, footer;

        protected SfPicker(View body)
        {
            var header = new Label();
            header.SetBinding(Label.TextProperty, new Binding(nameof(HeaderText), source: this));
            var ok = new Button { Text = "OK" };
            ok.Clicked += (s, e) =>
            {
                IsOpen = false;
                if (OkCommand?.CanExecute(null) == true)
                    OkCommand.Execute(null);
            };
            var cancel = new Button { Text = "Cancel" };
            cancel.Clicked += (s, e) => IsOpen = false;
            footer = new StackLayout { Orientation = StackOrientation.Horizontal, Children = { ok, cancel } };
            panel = new StackLayout { IsVisible = false, Children = { header, body, footer } };
            Content = panel;
        }

        public bool IsOpen { get => (bool)GetValue(IsOpenProperty); set => SetValue(IsOpenProperty, value); }
        public string HeaderText { get => (string)GetValue(HeaderTextProperty); set => SetValue(HeaderTextProperty, value); }
        public bool ShowFooter { get => (bool)GetValue(ShowFooterProperty); set => SetValue(ShowFooterProperty, value); }
        public ICommand OkCommand { get => (ICommand)GetValue(OkCommandProperty); set => SetValue(OkCommandProperty, value); }
        public PickerMode PickerMode { get => (PickerMode)GetValue(PickerModeProperty); set => SetValue(PickerModeProperty, value); }
        /// <summary>
        /// These colours are plain properties that nothing reads, so they neither accept bindings
        /// nor change the display. Syncfusion's are bindable and style the dialog.
        /// </summary>
        public Color HeaderBackgroundColor { get; set; }
        public Color OKButtonTextColor { get; set; }
        public Color CancelButtonTextColor { get; set; }
        public Color SelectedItemTextColor { get; set; }
    }
}

namespace Syncfusion.XForms.Pickers
{
    public enum PickerMode { Default, Dialog }

    /// <summary>Date picker dialog; its Xamarin.Forms DatePicker is bound two-way to Date.</summary>
    public class SfDatePicker : Syncfusion.SfPicker.XForms.SfPicker
    {
        public static readonly BindableProperty DateProperty = BindableProperty.Create(nameof(Date), typeof(DateTime), typeof(SfDatePicker), DateTime.Today, BindingMode.TwoWay);
        public static readonly BindableProperty MinimumDateProperty = BindableProperty.Create(nameof(MinimumDate), typeof(DateTime), typeof(SfDatePicker), new DateTime(1900, 1, 1));

        public SfDatePicker() : this(new DatePicker()) { }

        SfDatePicker(DatePicker picker) : base(picker)
        {
            picker.SetBinding(DatePicker.MinimumDateProperty, new Binding(nameof(MinimumDate), source: this));
            picker.SetBinding(DatePicker.DateProperty, new Binding(nameof(Date), BindingMode.TwoWay, source: this));
        }

        public DateTime Date { get => (DateTime)GetValue(DateProperty); set => SetValue(DateProperty, value); }
        public DateTime MinimumDate { get => (DateTime)GetValue(MinimumDateProperty); set => SetValue(MinimumDateProperty, value); }
    }
}
