/*
 * Builds the agenda page in code: pull-to-refresh wraps a grid where a configuration-required
 * panel fades in or out by triggers, alternating with the event list or a no-events message, all
 * bound to view-model properties.
 */
using System;
using System.Reflection;
using PrinoTra.Actions;
using PrinoTra.Controls;
using PrinoTra.Converters;
using PrinoTra.Models;
using PrinoTra.Resx;
using PrinoTra.ViewModels.Search;

using Syncfusion.ListView.XForms;
using Syncfusion.SfPullToRefresh.XForms;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PrinoTra.Views.Search
{
    public partial class AgendaPage : ContentPage
    {
        private SfPullToRefresh pullToRefresh;
        private SfListView events;

        /// <summary>
        /// The merged styles and ThisInverseBoolConverter are added to Resources before
        /// FindStaticResource looks any key up.
        /// </summary>
        private void InitializeComponent()
        {
            var styles = new ResourceDictionary();
            styles.SetAndLoadSource(new Uri("../../Styles/Styles.xaml", UriKind.RelativeOrAbsolute), "Styles/Styles.xaml", typeof(AgendaPage).GetTypeInfo().Assembly, null);
            var pageResources = new ResourceDictionary();
            pageResources.MergedDictionaries.Add(styles);

            SetBinding(TitleProperty, new Binding("Title"));
            SetDynamicResource(BackgroundColorProperty, "Gray-White");
            NavigationPage.SetHasNavigationBar(this, false);
            Resources.Add(pageResources);
            Resources.Add("ThisInverseBoolConverter", new InverseBoolConverter());

            IconImageSource = new FontImageSource
            {
                FontFamily = (string)FindStaticResource("FontAwesomeIcons"),
                Glyph = (string)FindStaticResource("ViewAgenda")
            };

            pullToRefresh = new SfPullToRefresh
            {
                StyleId = "pullToRefresh",
                PullingThreshold = 100d,
                RefreshContentHeight = 30d,
                RefreshContentThreshold = 30d,
                RefreshContentWidth = 30d
            };
            pullToRefresh.SetBinding(SfPullToRefresh.RefreshCommandProperty, new Binding("RefreshCommand"));
            pullToRefresh.SetBinding(SfPullToRefresh.IsRefreshingProperty, new Binding("IsLoading"));

            var rootGrid = new Grid
            {
                Margin = new Thickness(0d, 0d, 0d, 8d),
                VerticalOptions = LayoutOptions.Fill
            };

            var configurationRequired = new ConfigurationRequiredControl();
            configurationRequired.SetBinding(IsVisibleProperty, new Binding("IsInvalidCalendarOptionsShown"));
            configurationRequired.SetBinding(ConfigurationRequiredControl.OrientationProperty, new Binding("Orientation"));
            configurationRequired.SetValue(ConfigurationRequiredControl.SvgIconSourceProperty, "Warning.svg");
            configurationRequired.SetBinding(ConfigurationRequiredControl.ConfigurationRequiredStringProperty, new Binding("ConfigurationRequiredString"));
            configurationRequired.SetBinding(ConfigurationRequiredControl.ConfigurationInstructionsStringProperty, new Binding("ConfigurationInstructionsString"));
            configurationRequired.SetBinding(ConfigurationRequiredControl.IsStaleCalendarWarningProperty, new Binding("IsStaleCalendarWarningShown"));
            configurationRequired.SetBinding(ConfigurationRequiredControl.StaleCalendarWarningStringProperty, new Binding("StaleCalendarWarningString"));
            configurationRequired.SetBinding(ConfigurationRequiredControl.SettingsStringProperty, new Binding("SettingsString"));
            configurationRequired.SetBinding(ConfigurationRequiredControl.GoToConfigurationCommandProperty, new Binding("GoToConfigurationCommand"));

            var showTrigger = new DataTrigger(typeof(ConfigurationRequiredControl))
            {
                Binding = new Binding("IsInvalidCalendarOptionsShown"),
                Value = "True"
            };
            showTrigger.EnterActions.Add(new FadeVisibleAction { Enable = true });
            configurationRequired.Triggers.Add(showTrigger);

            var hideTrigger = new DataTrigger(typeof(ConfigurationRequiredControl))
            {
                Binding = new Binding("IsInvalidCalendarOptionsShown"),
                Value = "False"
            };
            hideTrigger.EnterActions.Add(new FadeVisibleAction { Enable = false });
            configurationRequired.Triggers.Add(hideTrigger);

            rootGrid.Children.Add(configurationRequired);

            var contentGrid = new Grid
            {
                HorizontalOptions = LayoutOptions.CenterAndExpand
            };
            contentGrid.SetBinding(IsVisibleProperty, new Binding("IsValidCalendarOptionsShown"));

            var noEventsLayout = new StackLayout
            {
                VerticalOptions = LayoutOptions.CenterAndExpand
            };
            noEventsLayout.SetBinding(IsVisibleProperty, new Binding("HasEvents", converter: (IValueConverter)FindStaticResource("ThisInverseBoolConverter")));

            var notFoundLabel = new Label
            {
                Style = (Style)FindStaticResource("HeaderLabelStyle")
            };
            notFoundLabel.SetBinding(Label.TextProperty, new Binding("[TIME_SLOT_ΝΟΤ_FOUND].Value", source: ResourceLoader.Instance));
            noEventsLayout.Children.Add(notFoundLabel);

            var searchOptionsLabel = new Label
            {
                Style = (Style)FindStaticResource("DescriptionLabelStyle")
            };
            searchOptionsLabel.SetBinding(Label.TextProperty, new Binding("SearchOptionsUsed"));
            noEventsLayout.Children.Add(searchOptionsLabel);

            contentGrid.Children.Add(noEventsLayout);

            events = new SfListView
            {
                StyleId = "events",
                AutoFitMode = AutoFitMode.Height,
                IsScrollBarVisible = false,
                ItemSpacing = new Thickness(0d),
                SelectionMode = Syncfusion.ListView.XForms.SelectionMode.Multiple,
                VerticalOptions = LayoutOptions.FillAndExpand,
                IsStickyGroupHeader = false,
                AllowGroupExpandCollapse = true
            };
            events.SetBinding(IsVisibleProperty, new Binding("HasEvents"));
            events.SetBinding(SfListView.ItemsSourceProperty, new Binding("DisplayedEvents"));
            // The item template finds the list by name to reach the page's view model.
            Xamarin.Forms.Internals.NameScope.SetNameScope(this, new Xamarin.Forms.Internals.NameScope());
            Xamarin.Forms.Internals.NameScope.GetNameScope(this).RegisterName("events", events);
            events.GroupHeaderTemplate = CreateGroupHeaderTemplate();
            events.ItemTemplate = new DataTemplate(new ItemTemplateLoader { parentValues = new object[] { events, contentGrid, rootGrid, this } }.LoadDataTemplate);

            contentGrid.Children.Add(events);
            rootGrid.Children.Add(contentGrid);

            pullToRefresh.PullableContent = rootGrid;
            Content = pullToRefresh;
        }

        private object FindStaticResource(string key)
        {
            // Page resources win over application resources with the same key.
            if (Resources.TryGetValue(key, out var value)) return value;

            // Returns null when there is no current Application, and the indexer throws when the
            // key is absent.
            return Application.Current?.Resources[key];
        }
    }
}
