/*
 * Builds the settings page in code: it names the page in its name scope, merges shared styles into
 * the page resources, then stacks tappable rows for calendar settings and other settings inside a
 * scroll view. Each row binds its command by path against the inherited binding context and its
 * text to a ResourceLoader indexer path. Styles and icons come from FindStaticResource, so the
 * styles must be added to Resources before any row is built.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using PrinoTra.Controls;
using PrinoTra.Converters;
using PrinoTra.Resx;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PrinoTra.Views.Configuration
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SettingPage : ContentPage
    {
        private SettingPage settingPage;

        private void InitializeComponent()
        {
            var nameScope = Xamarin.Forms.Internals.NameScope.GetNameScope(this) ?? new Xamarin.Forms.Internals.NameScope();
            Xamarin.Forms.Internals.NameScope.SetNameScope(this, nameScope);
            nameScope.RegisterName("settingPage", this);
            if (StyleId == null)
                StyleId = "settingPage";
            settingPage = this;

            var styles = new ResourceDictionary();
            styles.SetAndLoadSource(
                new Uri("../../Styles/Styles.xaml", UriKind.RelativeOrAbsolute),
                "Styles/Styles.xaml",
                typeof(SettingPage).GetTypeInfo().Assembly,
                null);
            var pageDictionary = new ResourceDictionary();
            pageDictionary.Add(styles);

            NavigationPage.SetHasNavigationBar(this, true);
            NavigationPage.SetHasBackButton(this, true);
            SetDynamicResource(BackgroundColorProperty, "Gray-White");
            SetBinding(TitleProperty, new Binding("[SETTINGS].Value", source: ResourceLoader.Instance));
            Resources.Add(pageDictionary);
            Resources.Add("ThisToUppercaseConverter", new ToUppercaseConverter());

            var stack = new StackLayout { Spacing = 0 };
            stack.SetDynamicResource(BackgroundColorProperty, "Gray-100");

            var calendarSection = new Label { Style = (Style)FindStaticResource("SettingsSectionLabelStyle") };
            calendarSection.SetBinding(Label.TextProperty,
                new Binding("[CALENDAR_AND_WORKING_PLAN].Value", BindingMode.OneWay, source: ResourceLoader.Instance));
            stack.Children.Add(calendarSection);

            var noCalendarLabel = new Label
            {
                Style = (Style)FindStaticResource("AwesomeIconLabelStyle"),
                Text = (string)FindStaticResource("Exclamation"),
                TextColor = Color.Red
            };
            noCalendarLabel.SetBinding(IsVisibleProperty, new Binding("IsNoCalendarSelected"));

            stack.Children.Add(CreateSettingRow("GoToCalendarSelectionCommand", "CalendarMultiple", "[PICK_A_CALENDAR].Value", noCalendarLabel));
            stack.Children.Add(CreateSeparator());
            stack.Children.Add(CreateSettingRow("WorkingPlanCommand", "CalendarClock", "[WORKING_PLAN].Value"));
            stack.Children.Add(CreateSeparator());
            stack.Children.Add(CreateSettingRow("DaysOffCommand", "CalendarRemove", "[DAYS_OFF_AND_HOLIDAYS].Value"));
            stack.Children.Add(CreateSeparator());
            stack.Children.Add(CreateSettingRow("OvertimeCommand", "AddCalendar", "[OVERTIME].Value"));
            stack.Children.Add(CreateSeparator());
            stack.Children.Add(CreateSettingRow("CommonAppointmentDurationsCommand", "ClockOutline", "[COMMON_APPOINTMENT_DURATIONS].Value"));
            stack.Children.Add(CreateSeparator());

            stack.Children.Add(new Label
            {
                Style = (Style)FindStaticResource("SettingsSectionLabelStyle"),
                Text = ResourceLoader.Instance.GetString("OTHER")
            });

            stack.Children.Add(CreateSettingRow("LanguagesCommand", "Translate", "[LANGUAGE].Value"));
            stack.Children.Add(CreateSeparator());
            stack.Children.Add(CreateSettingRow("ResetSettingsCommand", "RestoreAlert", "[RESET_SETTINGS].Value"));
            stack.Children.Add(CreateSeparator());

            Content = new ScrollView { Content = stack };
        }

        /// <summary>
        /// Lays out columns as icon, stretching text, an optional warning, then the arrow.
        /// </summary>
        private TapAnimationGrid CreateSettingRow(string commandPath, string iconKey, string textPath, Label warningLabel = null)
        {
            var row = new TapAnimationGrid
            {
                ColumnSpacing = 0,
                RowSpacing = 0,
                HeightRequest = 52
            };
            row.SetDynamicResource(BackgroundColorProperty, "Gray-White");
            // The binding has no source, so the command path resolves against the row's inherited
            // BindingContext.
            row.SetBinding(TapAnimationGrid.CommandProperty, new Binding(commandPath));
            row.SetValue(TapAnimationGrid.TappedProperty, false);

            row.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            row.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            row.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });

            var iconLabel = new Label
            {
                Margin = new Thickness(16, 0, 16, 0),
                Style = (Style)FindStaticResource("AwesomeIconLabelStyle"),
                Text = (string)FindStaticResource(iconKey)
            };
            Grid.SetColumn(iconLabel, 0);
            row.Children.Add(iconLabel);

            var textLabel = new Label { VerticalTextAlignment = TextAlignment.Center };
            Grid.SetColumn(textLabel, 1);
            textLabel.SetBinding(Label.TextProperty, new Binding(textPath, source: ResourceLoader.Instance));
            row.Children.Add(textLabel);

            // The arrow stays in column 2 without a warning label; with one, a fourth Auto column
            // is added and the arrow moves to column 3.
            int arrowColumn = 2;
            if (warningLabel != null)
            {
                row.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
                Grid.SetColumn(warningLabel, 2);
                row.Children.Add(warningLabel);
                arrowColumn = 3;
            }

            var arrowLabel = new Label
            {
                Style = (Style)FindStaticResource("IconLabelStyle"),
                Text = (string)FindStaticResource("Next")
            };
            Grid.SetColumn(arrowLabel, arrowColumn);
            row.Children.Add(arrowLabel);

            return row;
        }

        private BoxView CreateSeparator()
        {
            return new BoxView { Style = (Style)FindStaticResource("SeparatorStyle") };
        }

        /// <summary>
        /// Page resources are searched before application resources; a key found in neither throws
        /// KeyNotFoundException instead of returning null.
        /// </summary>
        private object FindStaticResource(string key)
        {
            if (Resources.TryGetValue(key, out object value))
                return value;
            if (Application.Current != null && Application.Current.Resources.TryGetValue(key, out value))
                return value;
            throw new KeyNotFoundException($"StaticResource not found for key {key}");
        }
    }
}
