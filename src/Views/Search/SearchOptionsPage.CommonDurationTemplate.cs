/*
 * Builds the row template for a list of common durations. Each row is a tappable grid that sends
 * its item to the tapped command and shows a disabled radio button mirroring the item's selection,
 * the item's name, and a bottom separator. The command binding reads from the durations element,
 * while the other bindings read from each row's item.
 */
using Syncfusion.XForms.Buttons;
using PrinoTra.Controls;
using PrinoTra.Models;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PrinoTra.Views.Search
{
    public partial class SearchOptionsPage : ContentPage
    {
        private DataTemplate CreateCommonDurationTemplate()
        {
            return new DataTemplate(() =>
            {
                var grid = new TapAnimationGrid
                {
                    RowSpacing = 0,
                    HeightRequest = 44,
                    ColumnSpacing = 0
                };
                // The command comes through the durations element's BindingContext because each
                // row's own context is a single CommonDuration item; that item is passed as the
                // parameter through the "." binding.
                grid.SetBinding(TapAnimationGrid.CommandProperty, new Binding("BindingContext.CommonDurationTappedCommand", source: durations));
                grid.SetBinding(TapAnimationGrid.CommandParameterProperty, new Binding("."));
                // Keeps the tap highlight showing while the item is selected.
                grid.SetBinding(TapAnimationGrid.RemainFocusedProperty, new Binding(nameof(CommonDuration.IsSelectedInList)));
                grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
                grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

                var radioButton = new SfRadioButton
                {
                    Margin = new Thickness(8, 0, 4, 0),
                    IsEnabled = false,
                    CheckedColor = (Color)FindStaticResource("Gray-900")
                };
                radioButton.SetBinding(ToggleButton.IsCheckedProperty, new Binding(nameof(CommonDuration.IsSelectedInList)));
                grid.Children.Add(radioButton);

                var nameLabel = new Label
                {
                    VerticalOptions = LayoutOptions.Center,
                    LineHeight = Device.RuntimePlatform == Device.Android ? 1.5 : -1,
                    LineBreakMode = LineBreakMode.TailTruncation
                };
                Grid.SetColumn(nameLabel, 1);
                nameLabel.SetBinding(Label.TextProperty, new Binding(nameof(CommonDuration.Name)));
                grid.Children.Add(nameLabel);

                var separator = new BoxView
                {
                    Style = (Style)FindStaticResource("SeparatorStyle")
                };
                // Row 1 is the Auto-height row; spanning both columns puts the separator under
                // both the radio button and the label.
                Grid.SetRow(separator, 1);
                Grid.SetColumnSpan(separator, 2);
                grid.Children.Add(separator);

                return new ViewCell { View = grid };
            });
        }
    }
}
