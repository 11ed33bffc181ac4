/*
 * Builds the search options page in code: it sets the navigation bar, binds the title to a
 * localized string, loads the shared style dictionary, and then stacks two toggle rows, a
 * separator and two labelled option lists inside a scroll view. The helper methods create each
 * row, switch, label and list, and they look up styles and colors through FindStaticResource. The
 * helpers therefore depend on the styles and the converter already being in Resources. Commands,
 * switch states and list items use relative binding paths, so they resolve against whatever
 * BindingContext the page is given.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using PrinoTra.Controls;
using PrinoTra.Converters;
using PrinoTra.Models;
using PrinoTra.Resx;
using PrinoTra.ViewModels.Search;
using Syncfusion.ListView.XForms;
using Syncfusion.XForms.Buttons;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PrinoTra.Views.Search
{
    public partial class SearchOptionsPage : ContentPage
    {
        /// <summary>
        /// Both lists stay null until InitializeComponent assigns them.
        /// </summary>
        private SfListView durations;
        private SfListView dateUntilOptions;

        /// <summary>
        /// The style dictionary and the uppercase converter are added to Resources before any
        /// helper runs. If they were added later, FindStaticResource would throw
        /// KeyNotFoundException for keys like SeparatorStyle or ThisToUppercaseConverter.
        /// </summary>
        private void InitializeComponent()
        {
            NavigationPage.SetHasNavigationBar(this, true);
            NavigationPage.SetHasBackButton(this, true);
            SetDynamicResource(BackgroundColorProperty, "Gray-White");
            SetBinding(TitleProperty, new Binding("[SEARCH_OPTIONS].Value", source: ResourceLoader.Instance));

            var styles = new ResourceDictionary();
            styles.SetAndLoadSource(
                new Uri("../../Styles/Styles.xaml", UriKind.RelativeOrAbsolute),
                "Styles/Styles.xaml",
                typeof(SearchOptionsPage).GetTypeInfo().Assembly,
                null);
            var pageResources = new ResourceDictionary();
            pageResources.MergedDictionaries.Add(styles);
            Resources.Add(pageResources);
            Resources.Add("ThisToUppercaseConverter", new ToUppercaseConverter());

            var content = new StackLayout { Spacing = 0 };
            content.SetDynamicResource(BackgroundColorProperty, "Gray-100");

            content.Children.Add(CreateToggleRow(
                "ToggleIncludeOccupiedEventsCommand",
                "ViewAgenda",
                "[INCLUDE_OCCUPIED_EVENTS].Value",
                "IncludeOccupiedEvents"));
            content.Children.Add(CreateToggleRow(
                "ToogleIgnoreAllDayEventsCommand",
                "Timelapse",
                "[IGNORE_ALL_DAY_EVENTS].Value",
                "IgnoreAllDayEvents"));

            content.Children.Add(new BoxView { Style = (Style)FindStaticResource("SeparatorStyle") });

            content.Children.Add(CreateSectionLabel("[COMMON_APPOINTMENT_DURATIONS].Value"));
            durations = CreateOptionsList("durations", "CommonDurations", LayoutOptions.Start, CreateCommonDurationTemplate());
            content.Children.Add(durations);

            content.Children.Add(CreateSectionLabel("[SEARCH_MONTHS].Value"));
            dateUntilOptions = CreateOptionsList("dateUntilOptions", "DateUntilOptions", LayoutOptions.FillAndExpand, CreateDateUntilOptionTemplate());
            content.Children.Add(dateUntilOptions);

            Content = new ScrollView { Content = content };
        }

        /// <summary>
        /// Builds a 52-unit-high tappable grid with an icon, localized text and a switch. Tapping
        /// the row runs the command bound at commandPath, and the switch is bound separately at
        /// isOnPath. For example, "IncludeOccupiedEvents" pairs with
        /// ToggleIncludeOccupiedEventsCommand.
        /// </summary>
        private TapAnimationGrid CreateToggleRow(string commandPath, string iconKey, string textKey, string isOnPath)
        {
            var row = new TapAnimationGrid
            {
                ColumnSpacing = 0,
                RowSpacing = 0,
                HeightRequest = 52
            };
            row.SetDynamicResource(BackgroundColorProperty, "Gray-White");
            row.SetBinding(TapAnimationGrid.CommandProperty, commandPath);
            row.SetValue(TapAnimationGrid.TappedProperty, false);
            // With Auto, Star and Auto columns, the icon and the switch take their natural widths
            // and the text fills the space between them.
            row.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            row.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            row.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });

            var icon = new Label
            {
                Margin = new Thickness(16, 0, 16, 0),
                Style = (Style)FindStaticResource("AwesomeIconLabelStyle"),
                Text = (string)FindStaticResource(iconKey)
            };
            Grid.SetColumn(icon, 0);
            row.Children.Add(icon);

            var text = new Label { VerticalTextAlignment = TextAlignment.Center };
            text.SetBinding(Label.TextProperty, new Binding(textKey, source: ResourceLoader.Instance));
            Grid.SetColumn(text, 1);
            row.Children.Add(text);

            row.Children.Add(CreateSwitch(isOnPath));
            return row;
        }

        /// <summary>
        /// Creates a two-way bound Cupertino switch for column 2. It has On and Off visual states
        /// whose settings differ only in track color: PrimaryColor when on and Gray-200 when off.
        /// </summary>
        private static SfSwitch CreateSwitch(string isOnPath)
        {
            var toggle = new SfSwitch
            {
                Margin = new Thickness(8, 0),
                HeightRequest = 28
            };
            // TwoWay mode lets flipping the switch write back to the bound property, not just
            // display it.
            toggle.SetBinding(SfSwitch.IsOnProperty, isOnPath, BindingMode.TwoWay);
            toggle.SetValue(SfSwitch.AllowIndeterminateStateProperty, false);
            toggle.SetValue(SfSwitch.VisualTypeProperty, VisualType.Cupertino);
            Grid.SetColumn(toggle, 2);

            var onSettings = new CupertinoSwitchSettings<OnState>();
            SetDynamicColor(onSettings, CupertinoSwitchSettings<OnState>.ThumbBorderColorProperty, "Gray-200");
            SetDynamicColor(onSettings, CupertinoSwitchSettings<OnState>.ThumbColorProperty, "Gray-White");
            SetDynamicColor(onSettings, CupertinoSwitchSettings<OnState>.TrackBorderColorProperty, "Gray-200");
            SetDynamicColor(onSettings, CupertinoSwitchSettings<OnState>.TrackColorProperty, "PrimaryColor");
            var onState = new VisualState { Name = "On" };
            onState.Setters.Add(new Setter { Property = SfSwitch.SwitchSettingsProperty, Value = onSettings });

            var offSettings = new CupertinoSwitchSettings<OffState>();
            SetDynamicColor(offSettings, CupertinoSwitchSettings<OffState>.ThumbBorderColorProperty, "Gray-200");
            SetDynamicColor(offSettings, CupertinoSwitchSettings<OffState>.ThumbColorProperty, "Gray-White");
            SetDynamicColor(offSettings, CupertinoSwitchSettings<OffState>.TrackBorderColorProperty, "Gray-200");
            SetDynamicColor(offSettings, CupertinoSwitchSettings<OffState>.TrackColorProperty, "Gray-200");
            var offState = new VisualState { Name = "Off" };
            offState.Setters.Add(new Setter { Property = SfSwitch.SwitchSettingsProperty, Value = offSettings });

            var commonStates = new VisualStateGroup { Name = "CommonStates" };
            commonStates.States.Add(onState);
            commonStates.States.Add(offState);
            VisualStateManager.GetVisualStateGroups(toggle).Add(commonStates);

            return toggle;
        }

        /// <summary>
        /// Attaches a dynamic resource to objects such as the switch settings, so their colors
        /// follow resource changes. The cast throws InvalidCastException if the target does not
        /// implement IDynamicResourceHandler.
        /// </summary>
        private static void SetDynamicColor(BindableObject target, BindableProperty property, string key)
        {
            ((Xamarin.Forms.Internals.IDynamicResourceHandler)target).SetDynamicResource(property, key);
        }

        /// <summary>
        /// Shows a localized heading converted to uppercase, one way from ResourceLoader.
        /// </summary>
        private Label CreateSectionLabel(string textKey)
        {
            var label = new Label { Style = (Style)FindStaticResource("SettingsSectionLabelStyle") };
            label.SetBinding(Label.TextProperty, new Binding(
                textKey,
                BindingMode.OneWay,
                (IValueConverter)FindStaticResource("ThisToUppercaseConverter"),
                source: ResourceLoader.Instance));
            return label;
        }

        /// <summary>
        /// Scrolling is turned off and rows auto-fit their height so that the outer ScrollView does
        /// all the scrolling. The SelectionMode of None means taps leave no item selected.
        /// </summary>
        private SfListView CreateOptionsList(string name, string itemsSourcePath, LayoutOptions verticalOptions, DataTemplate itemTemplate)
        {
            var list = new SfListView
            {
                StyleId = name,
                VerticalOptions = verticalOptions
            };
            list.SetValue(SfListView.IsScrollBarVisibleProperty, false);
            list.SetValue(SfListView.AllowSwipingProperty, false);
            list.SetValue(SfListView.IsScrollingEnabledProperty, false);
            list.SetValue(SfListView.AutoFitModeProperty, AutoFitMode.Height);
            list.SetValue(SfListView.ItemSpacingProperty, new Thickness(0));
            list.SetValue(SfListView.SelectionGestureProperty, TouchGesture.Tap);
            list.SetValue(SfListView.SelectionModeProperty, Syncfusion.ListView.XForms.SelectionMode.None);
            list.SetBinding(SfListView.ItemsSourceProperty, itemsSourcePath);
            // The cast requires Gray-100 to resolve to a Color value.
            list.SelectionBackgroundColor = (Color)FindStaticResource("Gray-100");
            list.SetValue(SfListView.ItemTemplateProperty, itemTemplate);
            return list;
        }

        /// <summary>
        /// Looks up the key first in the page's own resources and then in the application
        /// resources, skipping the second check when no application exists. A missing key throws
        /// instead of returning null.
        /// </summary>
        private object FindStaticResource(string key)
        {
            if (Resources.TryGetValue(key, out object value))
            {
                return value;
            }

            if (Application.Current != null && Application.Current.Resources.TryGetValue(key, out value))
            {
                return value;
            }

            throw new KeyNotFoundException($"StaticResource not found for key {key}");
        }
    }
}
