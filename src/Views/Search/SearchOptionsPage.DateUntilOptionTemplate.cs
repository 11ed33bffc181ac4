/*
 * Builds the row template for a list of date-until options. Each row is a tappable grid holding a
 * radio button and a label bound to the option, with a separator underneath. Tapping a row runs a
 * command on the list's own binding context and passes the row's item to it.
 */
using Syncfusion.XForms.Buttons;
using PrinoTra.Controls;
using PrinoTra.Models;
using PrinoTra.ViewModels.Search;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PrinoTra.Views.Search
{
    public partial class SearchOptionsPage : ContentPage
    {
        private DataTemplate CreateDateUntilOptionTemplate()
        {
            return new DataTemplate(() =>
            {
                var grid = new TapAnimationGrid
                {
                    HeightRequest = 44,
                    RowSpacing = 0,
                    ColumnSpacing = 0
                };
                // The command lives on the list's view model rather than on the row item, so the
                // binding uses dateUntilOptions as its source and reads its BindingContext.
                grid.SetBinding(TapAnimationGrid.CommandProperty, new Binding("BindingContext.DateUntilTappedCommand", source: dateUntilOptions));
                grid.SetBinding(TapAnimationGrid.CommandParameterProperty, new Binding("."));
                // Both the row highlight and the radio check follow IsSelectedInList, so the model
                // alone decides which row looks selected.
                grid.SetBinding(TapAnimationGrid.RemainFocusedProperty, new Binding(nameof(DateUntilOption.IsSelectedInList)));
                grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
                grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

                // Disabled so the button only shows IsSelectedInList and cannot be toggled by
                // itself.
                var radioButton = new SfRadioButton
                {
                    Margin = new Thickness(8, 0, 4, 0),
                    IsEnabled = false,
                    CheckedColor = (Color)FindResource("Gray-900")
                };
                radioButton.SetBinding(ToggleButton.IsCheckedProperty, new Binding(nameof(DateUntilOption.IsSelectedInList)));
                grid.Children.Add(radioButton);

                // Line height is 1.5 on Android; -1 keeps the default elsewhere.
                var label = new Label
                {
                    VerticalOptions = LayoutOptions.Center,
                    LineHeight = Device.RuntimePlatform == Device.Android ? 1.5 : -1,
                    LineBreakMode = LineBreakMode.TailTruncation
                };
                Grid.SetColumn(label, 1);
                label.SetBinding(Label.TextProperty, new Binding(nameof(DateUntilOption.Label)));
                grid.Children.Add(label);

                var separator = new BoxView
                {
                    Style = (Style)FindResource("SeparatorStyle")
                };
                // Row 1 is the Auto-height row, and spanning both columns stretches the separator
                // under the radio button and the label.
                Grid.SetRow(separator, 1);
                Grid.SetColumnSpan(separator, 2);
                grid.Children.Add(separator);

                return new ViewCell { View = grid };
            });
        }

        private object FindResource(string key)
        {
            // Keys are looked up on the page first, then in the application resources, whose
            // indexer throws if the key is missing there too.
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return value;
            return Application.Current.Resources[key];
        }
    }
}
