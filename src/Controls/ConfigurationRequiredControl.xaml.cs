/*
 * Shows a notice that configuration is needed, built from an icon, two texts, an optional
 * stale-calendar warning and a settings button. Each bindable property has a change callback that
 * copies the new value onto a named child element from the XAML, such as the icon, a label or the
 * button. The properties keep no state of their own beyond the bindable store. The constructor
 * builds those children and then syncs the warning's visibility. That sync is needed because a
 * default value never raises a change callback.
 */
using PrinoTra.Resx;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PrinoTra.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ConfigurationRequiredControl : ContentView
    {
        /// <summary>
        /// Defaults to Vertical. The callback runs only when the value actually changes, so leaving
        /// it at Vertical never touches the stack panel. In that case the panel keeps whatever
        /// orientation its XAML gives it.
        /// </summary>
        public static readonly BindableProperty OrientationProperty =
       BindableProperty.Create("Orientation", typeof(StackOrientation), typeof(ConfigurationRequiredControl), StackOrientation.Vertical, propertyChanged: OrientationPropertyChanged);
        public StackOrientation Orientation
        {
            get => (StackOrientation)GetValue(OrientationProperty);
            set => SetValue(OrientationProperty, value);
        }

        /// <summary>
        /// The string is handed unchanged to svgIcon.Source. The control does no path or resource
        /// lookup itself.
        /// </summary>
        public static readonly BindableProperty SvgIconSourceProperty =
         BindableProperty.Create("SvgIconSource", typeof(string), typeof(ConfigurationRequiredControl), null, propertyChanged: SvgIconSourcePropertyChanged);
        public string SvgIconSource
        {
            get => (string)GetValue(SvgIconSourceProperty);
            set => SetValue(SvgIconSourceProperty, value);
        }

        public static readonly BindableProperty ConfigurationRequiredStringProperty =
        BindableProperty.Create("ConfigurationRequiredString", typeof(string), typeof(ConfigurationRequiredControl), null, propertyChanged: ConfigurationRequiredStringPropertyChanged);
        public string ConfigurationRequiredString
        {
            get => (string)GetValue(ConfigurationRequiredStringProperty);
            set => SetValue(ConfigurationRequiredStringProperty, value);
        }

        public static readonly BindableProperty ConfigurationInstructionsStringProperty =
       BindableProperty.Create("ConfigurationInstructionsString", typeof(string), typeof(ConfigurationRequiredControl), null, propertyChanged: ConfigurationInstructionsStringPropertyChanged);
        public string ConfigurationInstructionsString
        {
            get => (string)GetValue(ConfigurationInstructionsStringProperty);
            set => SetValue(ConfigurationInstructionsStringProperty, value);
        }

        /// <summary>
        /// Drives the visibility of staleCalandarWarning. StaleCalendarWarningString writes that
        /// same element's text, so the warning's visibility and its text live on one label.
        /// </summary>
        public static readonly BindableProperty IsStaleCalendarWarningProperty =
       BindableProperty.Create("IsStaleCalendarWarning", typeof(bool), typeof(ConfigurationRequiredControl), false, propertyChanged: IsStaleCalendarWarningPropertyChanged);
        public bool IsStaleCalendarWarning
        {
            get => (bool)GetValue(IsStaleCalendarWarningProperty);
            set => SetValue(IsStaleCalendarWarningProperty, value);
        }

        public static readonly BindableProperty StaleCalendarWarningStringProperty =
       BindableProperty.Create("StaleCalendarWarningString", typeof(string), typeof(ConfigurationRequiredControl), null, propertyChanged: StaleCalendarWarningStringPropertyChanged);
        public string StaleCalendarWarningString
        {
            get => (string)GetValue(StaleCalendarWarningStringProperty);
            set => SetValue(StaleCalendarWarningStringProperty, value);
        }

        public static readonly BindableProperty SettingsStringProperty =
        BindableProperty.Create("SettingsString", typeof(string), typeof(ConfigurationRequiredControl), null, propertyChanged: SettingsStringPropertyChanged);
        public string SettingsString
        {
            get => (string)GetValue(SettingsStringProperty);
            set => SetValue(SettingsStringProperty, value);
        }

        /// <summary>
        /// The callback assigns this command to SettingsButton.Command, so the settings button runs
        /// it.
        /// </summary>
        public static readonly BindableProperty GoToConfigurationCommandProperty =
        BindableProperty.Create("GoToConfigurationCommand", typeof(Command), typeof(ConfigurationRequiredControl), null, propertyChanged: GoToConfigurationCommandPropertyChanged);
        public Command GoToConfigurationCommand
        {
            get => (Command)GetValue(GoToConfigurationCommandProperty);
            set => SetValue(GoToConfigurationCommandProperty, value);
        }

        /// <summary>
        /// Every change callback below follows the same pattern: cast the bindable to this control,
        /// then write newValue to one child element. Those children exist only after
        /// InitializeComponent, which runs in the constructor before any property can be set.
        /// </summary>
        private static void OrientationPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var thecontrol = bindable as ConfigurationRequiredControl;
            thecontrol.iconStackPanel.Orientation = (StackOrientation)newValue;
        }

        private static void SvgIconSourcePropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var thecontrol = bindable as ConfigurationRequiredControl;
            thecontrol.svgIcon.Source = (string)newValue;
        }

        private static void ConfigurationRequiredStringPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var thecontrol = bindable as ConfigurationRequiredControl;
            thecontrol.configurationRequiredString.Text = (string)newValue;
        }
        /// <summary>
        /// Toggling the flag only shows or hides the label. The text set through
        /// StaleCalendarWarningString is kept either way.
        /// </summary>
        private static void IsStaleCalendarWarningPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var thecontrol = bindable as ConfigurationRequiredControl;
            thecontrol.staleCalandarWarning.IsVisible = (bool)newValue;
        }

        private static void ConfigurationInstructionsStringPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var thecontrol = bindable as ConfigurationRequiredControl;
            thecontrol.configurationInstructionsString.Text = (string)newValue;
        }

        private static void StaleCalendarWarningStringPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var thecontrol = bindable as ConfigurationRequiredControl;
            thecontrol.staleCalandarWarning.Text = (string)newValue;
        }

        private static void SettingsStringPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var thecontrol = bindable as ConfigurationRequiredControl;
            // The value goes to the button's TextInternal member, not a Text property.
            thecontrol.SettingsButton.TextInternal = (string)newValue;
        }
        private static void GoToConfigurationCommandPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var thecontrol = bindable as ConfigurationRequiredControl;
            thecontrol.SettingsButton.Command = (Command)newValue;
        }
        public ConfigurationRequiredControl()
        {
            // Must run first, because it creates every named child that the property callbacks and
            // the next line write to.
            InitializeComponent();
            // False is the property's default, which never fires
            // IsStaleCalendarWarningPropertyChanged. Copying it here hides the warning from the
            // start. Without this line, a label marked visible in XAML would stay visible until
            // the flag was set to true and then back to false.
            staleCalandarWarning.IsVisible = IsStaleCalendarWarning;
        }
    }
}
