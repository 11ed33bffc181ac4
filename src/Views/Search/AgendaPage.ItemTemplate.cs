/*
 * Builds each agenda list row in code. LoadDataTemplate creates a new ViewCell holding a
 * TapAnimationGrid, whose tap runs the list's EventTappedCommand with the row item. Four labels
 * share two columns and are switched by IsAvailable: a free slot shows its time and a
 * create-appointment prompt, while a taken slot shows its time and summary in muted grey. Named
 * elements and resources are resolved through parentValues, which must be filled before the
 * template is first used.
 */
namespace PrinoTra.Views.Search {
    using PrinoTra.Controls;
    using PrinoTra.Resx;
    using Xamarin.Forms;
    using Xamarin.Forms.Internals;
    using ResourceLoader = PrinoTra.Resx.ResourceLoader;
    
    
    public partial class AgendaPage : global::Xamarin.Forms.ContentPage {
        private sealed partial class ItemTemplateLoader {
            /// <summary>
            /// These objects are searched in array order, and the first hit wins. The array must be
            /// set before LoadDataTemplate runs, since both lookups iterate over it and a null
            /// array throws.
            /// </summary>
            internal object[] parentValues;

            /// <summary>
            /// Runs once for each realized cell, so every row gets its own controls and its own
            /// empty name scope.
            /// </summary>
            internal object LoadDataTemplate() {
                var grid = new TapAnimationGrid();
                var cell = new ViewCell();
                NameScope.SetNameScope(cell, new NameScope());

                // The command comes from the BindingContext of the element named "events", not
                // from the row's own context. That lets the row item itself serve as the
                // parameter.
                grid.SetBinding(TapAnimationGrid.CommandProperty, new Binding("BindingContext.EventTappedCommand", source: FindByName("events")));
                // The path "." passes the whole row item to the command.
                grid.SetBinding(TapAnimationGrid.CommandParameterProperty, new Binding("."));
                grid.RowSpacing = 0;
                grid.ColumnSpacing = 0;
                grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
                grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                // Column 0 is a fixed 130 units wide for the time, and column 1 takes the rest.
                // Row 1 holds only the separator.
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(130) });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

                var availableTimeLabel = new Label {
                    Margin = new Thickness(16, 12, 0, 12),
                    FontSize = 14,
                    LineHeight = Device.RuntimePlatform == Device.Android ? 1.5 : -1,
                    LineBreakMode = LineBreakMode.TailTruncation
                };
                Grid.SetColumn(availableTimeLabel, 0);
                // Shown only for free slots, together with the create-appointment label in column
                // 1.
                availableTimeLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsAvailable"));
                availableTimeLabel.SetBinding(Label.TextProperty, new Binding("EventTime"));
                availableTimeLabel.SetDynamicResource(Label.TextColorProperty, "Gray-900");
                availableTimeLabel.SetDynamicResource(Label.FontFamilyProperty, "Montserrat-SemiBold");
                grid.Children.Add(availableTimeLabel);

                var createAppointmentLabel = new Label {
                    Margin = new Thickness(16, 12, 0, 12),
                    FontSize = 14,
                    LineHeight = Device.RuntimePlatform == Device.Android ? 1.5 : -1,
                    LineBreakMode = LineBreakMode.TailTruncation
                };
                Grid.SetColumn(createAppointmentLabel, 1);
                createAppointmentLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsAvailable"));
                createAppointmentLabel.SetBinding(Label.TextProperty, new Binding("[CREATE_APPOINTMENT].Value", source: ResourceLoader.Instance));
                createAppointmentLabel.SetDynamicResource(Label.TextColorProperty, "Gray-900");
                createAppointmentLabel.SetDynamicResource(Label.FontFamilyProperty, "Montserrat-SemiBold");
                grid.Children.Add(createAppointmentLabel);

                var takenTimeLabel = new Label {
                    Margin = new Thickness(16, 12, 0, 12),
                    FontSize = 14,
                    LineHeight = Device.RuntimePlatform == Device.Android ? 1.5 : -1,
                    LineBreakMode = LineBreakMode.TailTruncation
                };
                Grid.SetColumn(takenTimeLabel, 0);
                // The inverse converter hides this label for free slots, so only one of the two
                // column-0 labels is visible at a time. If the key is not found, the as-cast gives
                // a null converter, and the label then follows IsAvailable directly.
                takenTimeLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsAvailable", converter: FindResource("ThisInverseBoolConverter") as IValueConverter));
                takenTimeLabel.SetBinding(Label.TextProperty, new Binding("EventTime"));
                takenTimeLabel.SetDynamicResource(Label.TextColorProperty, "Gray-400");
                takenTimeLabel.SetDynamicResource(Label.FontFamilyProperty, "Montserrat-SemiBold");
                grid.Children.Add(takenTimeLabel);

                var summaryLabel = new Label {
                    Margin = new Thickness(16, 12, 0, 12),
                    FontSize = 14,
                    LineHeight = Device.RuntimePlatform == Device.Android ? 1 : -1,
                    LineBreakMode = LineBreakMode.WordWrap
                };
                Grid.SetColumn(summaryLabel, 1);
                summaryLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsAvailable", converter: FindResource("ThisInverseBoolConverter") as IValueConverter));
                summaryLabel.SetBinding(Label.TextProperty, new Binding("Summary"));
                summaryLabel.SetDynamicResource(Label.TextColorProperty, "Gray-400");
                summaryLabel.SetDynamicResource(Label.FontFamilyProperty, "Montserrat-SemiBold");
                grid.Children.Add(summaryLabel);

                var separator = new BoxView();
                Grid.SetRow(separator, 1);
                Grid.SetColumnSpan(separator, 2);
                // A missing SeparatorStyle key makes the as-cast yield null, which leaves the
                // separator unstyled.
                separator.Style = FindResource("SeparatorStyle") as Style;
                grid.Children.Add(separator);

                cell.View = grid;
                return cell;
            }

            /// <summary>
            /// Checks the name scope of each parent that has one, skipping non-bindable parents and
            /// those without a scope. It returns the first non-null match, or null when no scope
            /// holds the name.
            /// </summary>
            private object FindByName(string name) {
                foreach (var parent in parentValues) {
                    if (parent is BindableObject bindable && NameScope.GetNameScope(bindable) is INameScope scope) {
                        var found = scope.FindByName(name);
                        if (found != null)
                            return found;
                    }
                }
                return null;
            }

            private object FindResource(string key) {
                foreach (var parent in parentValues) {
                    // Only a VisualElement or an Application supplies Resources. Any other entry,
                    // such as a DataTemplate, gives null and is skipped.
                    ResourceDictionary resources = (parent as VisualElement)?.Resources ?? (parent as Application)?.Resources;
                    if (resources != null && resources.TryGetValue(key, out var value))
                        return value;
                }
                // Once every parent has missed, the current application's resources are tried.
                // This gives null if there is no current application or the key is still absent.
                var applicationResources = Application.Current?.Resources;
                if (applicationResources != null && applicationResources.TryGetValue(key, out var applicationValue))
                    return applicationValue;
                return null;
            }
        }
    }
}
