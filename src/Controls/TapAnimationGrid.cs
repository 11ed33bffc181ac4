/*
 * Makes a grid act as a tappable item. A tap runs the bound command, plays a short
 * shrink-and-restore animation, and keeps Tapped true for that whole span. Tapped, RemainFocused
 * and NormalBackgroundColor all call UpdateBackground, which picks the background from the two
 * flags.
 */
using System.Windows.Input;
using Xamarin.Forms;

namespace PrinoTra.Controls
{
    /// <summary>
    /// A grid that runs Command with CommandParameter when tapped, showing TappedBackgroundColor
    /// while tapped or while RemainFocused holds.
    /// </summary>
    public class TapAnimationGrid : Grid
    {
        public static readonly BindableProperty CommandProperty =
            BindableProperty.Create(nameof(Command), typeof(ICommand), typeof(TapAnimationGrid));
        public static readonly BindableProperty CommandParameterProperty =
            BindableProperty.Create(nameof(CommandParameter), typeof(object), typeof(TapAnimationGrid));
        public static readonly BindableProperty TappedProperty =
            BindableProperty.Create(nameof(Tapped), typeof(bool), typeof(TapAnimationGrid), false, propertyChanged: UpdateBackground);
        public static readonly BindableProperty RemainFocusedProperty =
            BindableProperty.Create(nameof(RemainFocused), typeof(bool), typeof(TapAnimationGrid), false, propertyChanged: UpdateBackground);
        public static readonly BindableProperty NormalBackgroundColorProperty =
            BindableProperty.Create(nameof(NormalBackgroundColor), typeof(Color), typeof(TapAnimationGrid), Color.Default, propertyChanged: UpdateBackground);
        /// <summary>
        /// Changing this colour alone does not repaint the grid. It is read only when Tapped,
        /// RemainFocused or NormalBackgroundColor changes next.
        /// </summary>
        public static readonly BindableProperty TappedBackgroundColorProperty =
            BindableProperty.Create(nameof(TappedBackgroundColor), typeof(Color), typeof(TapAnimationGrid), Color.Default);

        public ICommand Command { get => (ICommand)GetValue(CommandProperty); set => SetValue(CommandProperty, value); }
        public object CommandParameter { get => GetValue(CommandParameterProperty); set => SetValue(CommandParameterProperty, value); }
        public bool Tapped { get => (bool)GetValue(TappedProperty); set => SetValue(TappedProperty, value); }
        public bool RemainFocused { get => (bool)GetValue(RemainFocusedProperty); set => SetValue(RemainFocusedProperty, value); }
        public Color NormalBackgroundColor { get => (Color)GetValue(NormalBackgroundColorProperty); set => SetValue(NormalBackgroundColorProperty, value); }
        public Color TappedBackgroundColor { get => (Color)GetValue(TappedBackgroundColorProperty); set => SetValue(TappedBackgroundColorProperty, value); }

        public TapAnimationGrid()
        {
            // The gesture wraps OnTapped in its own Command, so the grid's bindable Command is
            // looked up fresh on every tap.
            GestureRecognizers.Add(new TapGestureRecognizer { Command = new Command(OnTapped) });
        }

        /// <summary>
        /// Tapped is set first so the highlight shows while the command runs. It is cleared only
        /// after both 50 ms scale steps finish, about 100 ms in all. A null Command, or one whose
        /// CanExecute returns false, is skipped, but the animation still plays.
        /// </summary>
        private async void OnTapped()
        {
            Tapped = true;
            if (Command != null && Command.CanExecute(CommandParameter)) Command.Execute(CommandParameter);
            await this.ScaleTo(0.97, 50);
            await this.ScaleTo(1, 50);
            Tapped = false;
        }

        private static void UpdateBackground(BindableObject bindable, object oldValue, object newValue)
        {
            var grid = (TapAnimationGrid)bindable;
            // Either flag selects the tapped colour. With neither flag set, the normal colour is
            // applied only when it differs from Color.Default; otherwise BackgroundColor keeps its
            // current value.
            if (grid.Tapped || grid.RemainFocused) grid.BackgroundColor = grid.TappedBackgroundColor;
            else if (grid.NormalBackgroundColor != Color.Default) grid.BackgroundColor = grid.NormalBackgroundColor;
        }
    }
}
