/*
 * Builds the overtime configuration page and binds it to the view model it is given. It also
 * supplies a header template, built in code, for grouped lists, with colours and styles taken from
 * page resources first and then from the application's.
 */
using Syncfusion.DataSource.Extensions;
using PrinoTra.ViewModels.Configuration;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PrinoTra.Views.Configuration
{
    public partial class OvertimePage : ContentPage
    {
        public OvertimePage(OvertimeViewModel viewModel)
        {
            InitializeComponent();
            BindingContext = viewModel;
        }

        private object FindResource(string key)
        {
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return value;
            return Application.Current.Resources[key];
        }

        private DataTemplate CreateGroupHeaderTemplate()
        {
            // The factory runs for each header created, so every group gets its own grid and
            // label.
            return new DataTemplate(() =>
            {
                var grid = new Grid
                {
                    BackgroundColor = (Color)FindResource("PrimaryLighterColor"),
                    Padding = new Thickness(0, 8),
                    Margin = new Thickness(0, 4)
                };

                var label = new Label();
                // Header text is the group's key, meaning the value its items were grouped by.
                label.SetBinding(Label.TextProperty, nameof(GroupResult.Key));
                label.Style = (Style)FindResource("HeaderLabelStyle");
                label.TextColor = (Color)FindResource("Gray-800");
                label.HorizontalOptions = LayoutOptions.StartAndExpand;
                label.Margin = new Thickness(8, 0, 0, 0);

                grid.Children.Add(label);

                return new ViewCell { View = grid };
            });
        }
    }
}
