/*
 * Builds the row shown for each item in the days-off list as a ViewCell. The grid holds the item's
 * text in a stretching label, a red remove button in an auto-sized second column, and a one-unit
 * separator row spanning both columns. Styles, colors and texts are looked up in the resource
 * dictionaries of the elements in parentValues, falling back to application resources. The
 * button's command comes from the element named "years", found among the same parents.
 * parentValues must be set before LoadDataTemplate runs.
 */
using System.Linq;
using Syncfusion.XForms.Buttons;
using PrinoTra.Controls;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace PrinoTra.Views.Configuration
{
    public partial class DaysOffPage : ContentPage
    {
        private sealed partial class ItemTemplateLoader
        {
            internal DaysOffPage root;
            internal object[] parentValues;

            internal object LoadDataTemplate()
            {
                var grid = new TapAnimationGrid();
                grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
                grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1) });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });

                var label = new Label
                {
                    Margin = new Thickness(12.0, 12.0, 16.0, 0.0),
                    FontSize = 16.0,
                    LineHeight = Device.RuntimePlatform == Device.Android ? 1.5 : -1.0,
                    LineBreakMode = LineBreakMode.TailTruncation,
                    HorizontalOptions = LayoutOptions.FillAndExpand
                };
                Grid.SetColumn(label, 0);
                // Binding to "." shows the list item itself, through its string form.
                label.SetBinding(Label.TextProperty, new Binding("."));
                label.SetDynamicResource(Label.TextColorProperty, "Gray-900");
                label.SetDynamicResource(Label.FontFamilyProperty, "Montserrat-SemiBold");
                grid.Children.Add(label);

                var removeButton = new SfButton
                {
                    Style = (Style)FindResource("AwesomeIconButtonStyle"),
                    BackgroundColor = Color.Red,
                    TextColor = (Color)FindResource("Gray-100"),
                    Margin = new Thickness(0.0, 0.0, 8.0, 0.0),
                    Text = (string)FindResource("Cancel")
                };
                Grid.SetColumn(removeButton, 1);
                // The row's binding context is the item, so the remove command is read from the
                // binding context of the "years" element instead.
                removeButton.SetBinding(SfButton.CommandProperty, new Binding("BindingContext.RemoveExclusionDayCommand", source: FindByName("years")));
                // Passes the item itself as the command parameter, so the command knows which day
                // to remove.
                removeButton.SetBinding(SfButton.CommandParameterProperty, new Binding("."));
                grid.Children.Add(removeButton);

                var separator = new BoxView
                {
                    Style = (Style)FindResource("SeparatorStyle")
                };
                Grid.SetRow(separator, 1);
                Grid.SetColumnSpan(separator, 2);
                grid.Children.Add(separator);

                var cell = new ViewCell();
                // Gives each cell its own name scope.
                NameScope.SetNameScope(cell, new NameScope());
                cell.View = grid;
                return cell;
            }

            private object FindResource(string key)
            {
                // Searches the parents in array order, and the first dictionary holding the key
                // wins. The application lookup uses the indexer, which throws if the key is absent
                // there too.
                foreach (var parent in parentValues.OfType<VisualElement>())
                {
                    if (parent.Resources != null && parent.Resources.TryGetValue(key, out var value))
                    {
                        return value;
                    }
                }
                return Application.Current.Resources[key];
            }

            private object FindByName(string name)
            {
                // Returns the first non-null match in array order, or null when no parent knows
                // the name.
                foreach (var parent in parentValues.OfType<Element>())
                {
                    var found = parent.FindByName<object>(name);
                    if (found != null)
                    {
                        return found;
                    }
                }
                return null;
            }
        }
    }
}
