// Stand-in for Syncfusion buttons (Syncfusion.Buttons.XForms): SfButton and SfRadioButton are
// Xamarin.Forms buttons; SfSwitch shows a Xamarin.Forms Switch kept in step with IsOn.
using Xamarin.Forms;

namespace Syncfusion.XForms.Buttons
{
    public enum VisualType { Default, Cupertino, Material, Fluent }

    /// <summary>Text, Command, CommandParameter, Clicked, CornerRadius, ImageSource… come from Button.</summary>
    public class SfButton : Button
    {
    }

    public class ToggleButton : SfButton
    {
        public static readonly BindableProperty IsCheckedProperty = BindableProperty.Create(nameof(IsChecked), typeof(bool?), typeof(ToggleButton), false, BindingMode.TwoWay, propertyChanged: (b, o, n) => ((ToggleButton)b).OnIsCheckedChanged());
        /// <summary>
        /// Stored only: nothing drawn in this stub uses CheckedColor, while Syncfusion paints the
        /// checked state with it.
        /// </summary>
        public static readonly BindableProperty CheckedColorProperty = BindableProperty.Create(nameof(CheckedColor), typeof(Color), typeof(ToggleButton), Color.Default);

        public ToggleButton()
        {
            // A click always checks a radio button and never unchecks any other. In Syncfusion,
            // radio buttons of one group uncheck each other.
            Clicked += (s, e) => IsChecked = this is SfRadioButton || IsChecked != true;
            OnIsCheckedChanged();
        }

        public bool? IsChecked { get => (bool?)GetValue(IsCheckedProperty); set => SetValue(IsCheckedProperty, value); }
        public Color CheckedColor { get => (Color)GetValue(CheckedColorProperty); set => SetValue(CheckedColorProperty, value); }

        /// <summary>
        /// Overwrites Text on every change, so a caption set in markup is replaced by the marker.
        /// Syncfusion draws the marker beside the Text.
        /// </summary>
        protected virtual void OnIsCheckedChanged() => Text = IsChecked == true ? "[x]" : "[ ]";
    }

    /// <summary>Shows "(o)" when checked and "( )" when not; a click checks it.</summary>
    public class SfRadioButton : ToggleButton
    {
        protected override void OnIsCheckedChanged() => Text = IsChecked == true ? "(o)" : "( )";
    }

    /// <summary>Base of the per-state switch colours set through SfSwitch.SwitchSettings.</summary>
    public class SwitchSettings : BindableObject
    {
        public static readonly BindableProperty ThumbColorProperty = BindableProperty.Create(nameof(ThumbColor), typeof(Color), typeof(SwitchSettings), Color.Default);
        public static readonly BindableProperty ThumbBorderColorProperty = BindableProperty.Create(nameof(ThumbBorderColor), typeof(Color), typeof(SwitchSettings), Color.Default);
        public static readonly BindableProperty TrackColorProperty = BindableProperty.Create(nameof(TrackColor), typeof(Color), typeof(SwitchSettings), Color.Default);
        public static readonly BindableProperty TrackBorderColorProperty = BindableProperty.Create(nameof(TrackBorderColor), typeof(Color), typeof(SwitchSettings), Color.Default);

        public Color ThumbColor { get => (Color)GetValue(ThumbColorProperty); set => SetValue(ThumbColorProperty, value); }
        public Color ThumbBorderColor { get => (Color)GetValue(ThumbBorderColorProperty); set => SetValue(ThumbBorderColorProperty, value); }
        public Color TrackColor { get => (Color)GetValue(TrackColorProperty); set => SetValue(TrackColorProperty, value); }
        public Color TrackBorderColor { get => (Color)GetValue(TrackBorderColorProperty); set => SetValue(TrackBorderColorProperty, value); }
    }

    public sealed class OnState { }
    public sealed class OffState { }

    public class CupertinoSwitchSettings<TState> : SwitchSettings { }

    /// <summary>IsOn (two-way) follows the inner Switch and the other way round; null shows as off.</summary>
    public class SfSwitch : ContentView
    {
        public static readonly BindableProperty IsOnProperty = BindableProperty.Create(nameof(IsOn), typeof(bool?), typeof(SfSwitch), false, BindingMode.TwoWay, propertyChanged: (b, o, n) => ((SfSwitch)b).Show());
        /// <summary>
        /// Stored only: a null IsOn still shows as off, and toggling never produces null. In
        /// Syncfusion, this setting lets the switch show and cycle through an indeterminate state.
        /// </summary>
        public static readonly BindableProperty AllowIndeterminateStateProperty = BindableProperty.Create(nameof(AllowIndeterminateState), typeof(bool), typeof(SfSwitch), false);
        /// <summary>
        /// Has no effect on the look here, unlike Syncfusion, where it selects the platform style.
        /// </summary>
        public static readonly BindableProperty VisualTypeProperty = BindableProperty.Create(nameof(VisualType), typeof(VisualType), typeof(SfSwitch), VisualType.Default);
        public static readonly BindableProperty SwitchSettingsProperty = BindableProperty.Create(nameof(SwitchSettings), typeof(SwitchSettings), typeof(SfSwitch), null);

        readonly Switch toggle = new Switch();

        public SfSwitch()
        {
            toggle.Toggled += (s, e) => IsOn = e.Value;
            Content = toggle;
        }

        public bool? IsOn { get => (bool?)GetValue(IsOnProperty); set => SetValue(IsOnProperty, value); }
        public bool AllowIndeterminateState { get => (bool)GetValue(AllowIndeterminateStateProperty); set => SetValue(AllowIndeterminateStateProperty, value); }
        public VisualType VisualType { get => (VisualType)GetValue(VisualTypeProperty); set => SetValue(VisualTypeProperty, value); }
        public SwitchSettings SwitchSettings { get => (SwitchSettings)GetValue(SwitchSettingsProperty); set => SetValue(SwitchSettingsProperty, value); }

        void Show()
        {
            toggle.IsToggled = IsOn == true;
            // The "On" / "Off" visual states carry the per-state SwitchSettings.
            VisualStateManager.GoToState(this, IsOn == true ? "On" : "Off");
        }
    }
}
