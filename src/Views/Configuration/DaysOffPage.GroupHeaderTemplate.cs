/*
 * Builds the header cell for each group of a grouped list: a tinted grid holding a label bound to
 * the group's Key, with styles and colors looked up in the page's resources first and the
 * application's second.
 */
using Syncfusion.DataSource;
using Syncfusion.DataSource.Extensions;
using Syncfusion.ListView.XForms;
using Syncfusion.SfBusyIndicator.XForms;
using Syncfusion.XForms.Pickers;
using PrinoTra.ViewModels.Configuration;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;

namespace PrinoTra.Views.Configuration
{
    public partial class DaysOffPage
    {
        private DataTemplate CreateGroupHeaderTemplate()
        {
            // The factory runs for each header cell created, so every header gets its own label
            // and grid.
            return new DataTemplate(() =>
            {
                var headerLabel = new Label
                {
                    Style = (Style)FindResource("HeaderLabelStyle"),
                    TextColor = (Color)FindResource("Gray-800"),
                    HorizontalOptions = LayoutOptions.StartAndExpand,
                    Margin = new Thickness(8, 0, 0, 0)
                };
                // nameof keeps the binding path tied to GroupResult's Key property.
                headerLabel.SetBinding(Label.TextProperty, nameof(GroupResult.Key));

                var headerGrid = new Grid
                {
                    BackgroundColor = (Color)FindResource("PrimaryLighterColor"),
                    Padding = new Thickness(0, 8),
                    Margin = new Thickness(0, 4)
                };
                headerGrid.Children.Add(headerLabel);

                return new ViewCell
                {
                    View = headerGrid
                };
            });
        }

        private object FindResource(string key)
        {
            // A page entry wins over an application entry with the same key.
            if (Resources != null && Resources.TryGetValue(key, out var value))
            {
                return value;
            }

            // A key missing from both dictionaries fails here instead of returning null.
            return Application.Current.Resources[key];
        }
    }
}
