/*
 * Builds, in code, the list cell for one inclusion day: an icon, the day text, its comma-separated
 * work hours, a red remove button and a separator underneath. The cell's binding context is the
 * day item, so texts and colors bind to that item's properties. The tap and remove commands are
 * looked up on the binding context of `years`, and each receives the item as its parameter.
 * Styles, fonts and colors come from page resources, either through FindResource or through
 * dynamic resources.
 */
using Syncfusion.XForms.Buttons;
using PrinoTra.Controls;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PrinoTra.Views.Configuration
{
    public partial class OvertimePage : ContentPage
    {
        /// <summary>
        /// Each call builds a new cell tree, so no view is shared between cells.
        /// </summary>
        private ViewCell CreateInclusionDayCell()
        {
            var cell = new ViewCell();

            var grid = new TapAnimationGrid
            {
                RowSpacing = 0,
                ColumnSpacing = 0
            };
            // The cell's own binding context is the day item, so the page-level command is reached
            // through the binding context of `years`. The "." path then passes the tapped item
            // itself as the command parameter.
            grid.SetBinding(TapAnimationGrid.CommandProperty, new Binding("BindingContext.InclusionDayTappedCommand", source: years));
            grid.SetBinding(TapAnimationGrid.CommandParameterProperty, new Binding("."));
            // Rows hold the day text, the hours text and the separator. Columns hold the icon
            // (Auto), the texts (Star, which takes the remaining width) and the remove button
            // (Auto).
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });

            // A corner radius of 24 on a 48x48 button makes a circle. The button is disabled, so
            // it only shows the item's icon and background and does not act as a button.
            var iconButton = new Button
            {
                CornerRadius = 24,
                FontFamily = (string)FindResource("FontAwesomeIcons"),
                VerticalOptions = LayoutOptions.Start,
                TextColor = (Color)FindResource("Gray-100"),
                IsEnabled = false,
                WidthRequest = 48,
                HeightRequest = 48,
                Margin = new Thickness(16, 12, 8, 12)
            };
            iconButton.SetBinding(VisualElement.BackgroundColorProperty, "WorkHoursIconBackground");
            iconButton.SetBinding(Button.TextProperty, "WorkHoursIcon");
            // The icon stays in column 0 by default, and spanning rows 0 and 1 keeps it beside
            // both text lines.
            Grid.SetRowSpan(iconButton, 2);
            grid.Children.Add(iconButton);

            var dayLabel = new Label
            {
                Margin = new Thickness(8, 12, 16, 0),
                FontSize = 16,
                LineHeight = Device.RuntimePlatform == Device.Android ? 1.5 : -1,
                LineBreakMode = LineBreakMode.TailTruncation
            };
            Grid.SetColumn(dayLabel, 1);
            dayLabel.SetBinding(Label.TextProperty, ".");
            // Dynamic resources follow later changes to these keys, unlike the one-time
            // FindResource lookups, whose casts need the resource to have the matching type.
            dayLabel.SetDynamicResource(Label.TextColorProperty, "Gray-900");
            dayLabel.SetDynamicResource(Label.FontFamilyProperty, "Montserrat-SemiBold");
            grid.Children.Add(dayLabel);

            var hoursLabel = new Label
            {
                Margin = new Thickness(8, 0, 16, 8),
                FontSize = 14,
                LineHeight = Device.RuntimePlatform == Device.Android ? 1 : -1,
                LineBreakMode = LineBreakMode.WordWrap
            };
            // Placing this label in row 1 of the same column puts the hours directly under the day
            // text.
            Grid.SetRow(hoursLabel, 1);
            Grid.SetColumn(hoursLabel, 1);
            hoursLabel.SetBinding(Label.TextProperty, "WorkHoursCommaSep");
            hoursLabel.SetDynamicResource(Label.TextColorProperty, "Gray-700");
            hoursLabel.SetDynamicResource(Label.FontFamilyProperty, "Montserrat-medium");
            grid.Children.Add(hoursLabel);

            var removeButton = new SfButton
            {
                VerticalOptions = LayoutOptions.Start,
                Margin = new Thickness(0, 12, 8, 12),
                Style = (Style)FindResource("AwesomeIconButtonStyle")
            };
            Grid.SetColumn(removeButton, 2);
            Grid.SetRowSpan(removeButton, 2);
            // The red background is set directly rather than from a resource, while the glyph text
            // comes from the "Cancel" resource.
            removeButton.SetValue(SfButton.BackgroundColorProperty, Color.Red);
            removeButton.TextColor = (Color)FindResource("Gray-100");
            removeButton.Text = (string)FindResource("Cancel");
            // This uses the same `years` binding-context route as the tap command, so removal also
            // gets the item.
            removeButton.SetBinding(SfButton.CommandProperty, new Binding("BindingContext.RemoveInclusionDayCommand", source: years));
            removeButton.SetBinding(SfButton.CommandParameterProperty, new Binding("."));
            grid.Children.Add(removeButton);

            var separator = new BoxView
            {
                Style = (Style)FindResource("SeparatorStyle")
            };
            // Row 2 with a column span of 3 draws the separator across the full width, below both
            // text rows and the buttons.
            Grid.SetRow(separator, 2);
            Grid.SetColumnSpan(separator, 3);
            grid.Children.Add(separator);

            cell.View = grid;
            return cell;
        }
    }
}
