/*
 * Builds the agenda list's group header template: a shaded grid with one label showing each
 * group's key, styled from page or application resources.
 */
using Syncfusion.DataSource.Extensions;
using Syncfusion.ListView.XForms;
using Syncfusion.SfPullToRefresh.XForms;
using PrinoTra.Models;
using PrinoTra.ViewModels.Search;
using Xamarin.Forms;

namespace PrinoTra.Views.Search
{
    public partial class AgendaPage : ContentPage
    {
        /// <summary>
        /// Prefers the page's resources, falling back to the application dictionary when the page
        /// has none or lacks the key.
        /// </summary>
        object FindResource(string key) =>
            Resources != null && Resources.TryGetValue(key, out var value) ? value : Application.Current.Resources[key];

        /// <summary>
        /// The factory runs per header cell, giving each its own grid and label.
        /// </summary>
        DataTemplate CreateGroupHeaderTemplate() => new DataTemplate(() =>
        {
            var grid = new Grid() { BackgroundColor = (Color)FindResource("PrimaryLighterColor"), Padding = new Thickness(0, 8) };
            var dayLabel = new Label() { Style = (Style)FindResource("DescriptionLabelStyle"), TextColor = (Color)FindResource("Gray-800"), HorizontalOptions = LayoutOptions.StartAndExpand, Margin = new Thickness(8, 0, 0, 0) };

            dayLabel.SetBinding(Label.TextProperty, nameof(GroupResult.Key));

            grid.Children.Add(dayLabel);
            return new ViewCell() { View = grid };
        });
    }
}
