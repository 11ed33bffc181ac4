/*
 * Builds the days-off page in code instead of XAML. It uses a five-row grid with a busy overlay
 * spanning every row, then instructions, a date picker with an add button, a validation label, a
 * past-days switch, and a list of ExclusionDays grouped by Year. The controls bind to view-model
 * names on the BindingContext and to localized strings from ResourceLoader. Item cells get the
 * page through ItemTemplateLoader.
 */
using System;
using System.Reflection;
using Syncfusion.ListView.XForms;
using Syncfusion.SfBusyIndicator.XForms;
using Syncfusion.XForms.Buttons;
using Syncfusion.XForms.Pickers;
using PrinoTra.Controls;
using PrinoTra.Converters;
using PrinoTra.Resx;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PrinoTra.Views.Configuration
{
    public partial class DaysOffPage : ContentPage
    {
        private SfBusyIndicator busyindicator;
        private SfDatePicker datePicker;
        private Label validationLabel;
        private SfListView years;

        public DaysOffPage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Builds the page in code instead of loading XAML; resources must be added before any
        /// GetStaticResource call below.
        /// </summary>
        private void InitializeComponent()
        {
            var styles = new ResourceDictionary();
            styles.SetAndLoadSource(new Uri("../../Styles/Styles.xaml", UriKind.RelativeOrAbsolute), "Styles/Styles.xaml", typeof(DaysOffPage).GetTypeInfo().Assembly, null);
            var pageDictionary = new ResourceDictionary();
            pageDictionary.Add(styles);

            SetDynamicResource(BackgroundColorProperty, "Gray-White");
            SetBinding(TitleProperty, new Binding("[DAYS_OFF_AND_HOLIDAYS].Value", source: ResourceLoader.Instance));

            Resources.Add(pageDictionary);
            Resources.Add("ThisInverseBoolConverter", new InverseBoolConverter());

            var grid = new Grid();
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });

            busyindicator = new SfBusyIndicator
            {
                AnimationType = AnimationTypes.Gear
            };
            Grid.SetRowSpan(busyindicator, 5);
            busyindicator.SetBinding(IsVisibleProperty, new Binding("IsLoading"));
            busyindicator.SetBinding(SfBusyIndicator.EnableAnimationProperty, new Binding("IsLoading"));
            grid.Children.Add(busyindicator);

            var instructionsLabel = new Label
            {
                Margin = new Thickness(8, 8, 8, 0)
            };
            Grid.SetRow(instructionsLabel, 0);
            instructionsLabel.SetBinding(Label.TextProperty, new Binding("[DAYS_OFF_INSTRUCTIONS].Value", source: ResourceLoader.Instance));
            grid.Children.Add(instructionsLabel);

            var addGrid = new Grid
            {
                Margin = new Thickness(8, 0, 8, 0)
            };
            Grid.SetRow(addGrid, 1);

            datePicker = new SfDatePicker();
            datePicker.SetBinding(SfDatePicker.DateProperty, new Binding("CurrentDate", BindingMode.TwoWay));
            datePicker.SetBinding(SfDatePicker.MinimumDateProperty, new Binding("MinimumDate"));
            datePicker.PickerMode = PickerMode.Dialog;
            datePicker.SetBinding(SfDatePicker.IsOpenProperty, new Binding("IsCurrentDateModalOpen"));
            datePicker.SetBinding(SfDatePicker.HeaderTextProperty, new Binding("[PICK_A_DAY].Value", source: ResourceLoader.Instance));
            datePicker.HeaderBackgroundColor = (Color)GetStaticResource("PrimaryDarkColor");
            datePicker.ShowFooter = true;
            datePicker.OKButtonTextColor = (Color)GetStaticResource("PrimaryColor");
            datePicker.CancelButtonTextColor = (Color)GetStaticResource("PrimaryColor");
            datePicker.SelectedItemTextColor = (Color)GetStaticResource("PrimaryDarkColor");
            datePicker.SetBinding(SfDatePicker.OkCommandProperty, new Binding("AddCurrentDateAsDayOffCommand"));
            addGrid.Children.Add(datePicker);

            var addButton = new IconButton();
            addButton.SetBinding(IconButton.TextInternalProperty, new Binding("[ADD_DAY_OFF].Value", source: ResourceLoader.Instance));
            addButton.IconText = (string)GetStaticResource("Plus");
            addButton.IconFontFamily = (string)GetStaticResource("FontAwesomeIcons");
            addButton.SetBinding(SfButton.CommandProperty, new Binding("OpenCurrentDateModalCommand"));
            addButton.Style = (Style)GetStaticResource("SfButtonStylePrimary");
            addButton.WidthRequest = 300;
            addButton.Margin = new Thickness(0, 0, 0, 4);
            addGrid.Children.Add(addButton);

            grid.Children.Add(addGrid);

            validationLabel = new Label
            {
                TextColor = Color.Red,
                Margin = new Thickness(8, 0, 8, 0)
            };
            validationLabel.SetBinding(Label.TextProperty, new Binding("[EXISTS_AS_OVERTIME].Value", source: ResourceLoader.Instance));
            Grid.SetRow(validationLabel, 2);
            validationLabel.SetBinding(IsVisibleProperty, new Binding("IsValidationVisible"));
            grid.Children.Add(validationLabel);

            var pastDaysGrid = new Grid
            {
                Margin = new Thickness(8, 0, 8, 0)
            };
            Grid.SetRow(pastDaysGrid, 3);
            pastDaysGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            pastDaysGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });

            var pastDaysLabel = new Label();
            Grid.SetColumn(pastDaysLabel, 0);
            pastDaysLabel.Style = (Style)GetStaticResource("CommonLabelStyle");
            pastDaysLabel.SetBinding(Label.TextProperty, new Binding("[SHOW_PAST_DAYS].Value", source: ResourceLoader.Instance));
            pastDaysLabel.HorizontalOptions = LayoutOptions.FillAndExpand;
            pastDaysLabel.Margin = new Thickness(8, 0, 0, 0);
            pastDaysGrid.Children.Add(pastDaysLabel);

            var pastDaysSwitch = new SfSwitch();
            pastDaysSwitch.SetBinding(SfSwitch.IsOnProperty, new Binding("IsPastDaysVisible", BindingMode.TwoWay));
            Grid.SetColumn(pastDaysSwitch, 1);
            pastDaysSwitch.Margin = new Thickness(8, 0);
            pastDaysSwitch.AllowIndeterminateState = false;
            pastDaysSwitch.HeightRequest = 28;
            pastDaysSwitch.VisualType = VisualType.Cupertino;

            var commonStates = new VisualStateGroup { Name = "CommonStates" };

            var onState = new VisualState { Name = "On" };
            var onSettings = new CupertinoSwitchSettings<OnState>();
            ((Xamarin.Forms.Internals.IDynamicResourceHandler)onSettings).SetDynamicResource(CupertinoSwitchSettings<OnState>.ThumbBorderColorProperty, "Gray-200");
            ((Xamarin.Forms.Internals.IDynamicResourceHandler)onSettings).SetDynamicResource(CupertinoSwitchSettings<OnState>.ThumbColorProperty, "Gray-White");
            ((Xamarin.Forms.Internals.IDynamicResourceHandler)onSettings).SetDynamicResource(CupertinoSwitchSettings<OnState>.TrackBorderColorProperty, "Gray-200");
            ((Xamarin.Forms.Internals.IDynamicResourceHandler)onSettings).SetDynamicResource(CupertinoSwitchSettings<OnState>.TrackColorProperty, "PrimaryColor");
            onState.Setters.Add(new Setter { Property = SfSwitch.SwitchSettingsProperty, Value = onSettings });
            commonStates.States.Add(onState);

            var offState = new VisualState { Name = "Off" };
            var offSettings = new CupertinoSwitchSettings<OffState>();
            ((Xamarin.Forms.Internals.IDynamicResourceHandler)offSettings).SetDynamicResource(CupertinoSwitchSettings<OffState>.ThumbBorderColorProperty, "Gray-200");
            ((Xamarin.Forms.Internals.IDynamicResourceHandler)offSettings).SetDynamicResource(CupertinoSwitchSettings<OffState>.ThumbColorProperty, "Gray-White");
            ((Xamarin.Forms.Internals.IDynamicResourceHandler)offSettings).SetDynamicResource(CupertinoSwitchSettings<OffState>.TrackBorderColorProperty, "Gray-200");
            ((Xamarin.Forms.Internals.IDynamicResourceHandler)offSettings).SetDynamicResource(CupertinoSwitchSettings<OffState>.TrackColorProperty, "Gray-200");
            offState.Setters.Add(new Setter { Property = SfSwitch.SwitchSettingsProperty, Value = offSettings });
            commonStates.States.Add(offState);

            VisualStateManager.GetVisualStateGroups(pastDaysSwitch).Add(commonStates);
            pastDaysGrid.Children.Add(pastDaysSwitch);

            grid.Children.Add(pastDaysGrid);

            years = new SfListView();
            Grid.SetRow(years, 4);
            years.AutoFitMode = AutoFitMode.Height;
            years.IsScrollBarVisible = false;
            years.ItemSpacing = new Thickness(0);
            years.SelectionMode = Syncfusion.ListView.XForms.SelectionMode.Multiple;
            years.VerticalOptions = LayoutOptions.FillAndExpand;
            years.IsStickyGroupHeader = true;
            years.AllowGroupExpandCollapse = true;
            years.SetBinding(SfListView.ItemsSourceProperty, new Binding("ExclusionDays"));

            var dataSource = new Syncfusion.DataSource.DataSource();
            dataSource.GroupDescriptors.Add(new Syncfusion.DataSource.GroupDescriptor { PropertyName = "Year" });
            years.DataSource = dataSource;

            // The item template finds the list by name to reach the page's view model.
            Xamarin.Forms.Internals.NameScope.SetNameScope(this, new Xamarin.Forms.Internals.NameScope());
            Xamarin.Forms.Internals.NameScope.GetNameScope(this).RegisterName("years", years);
            years.GroupHeaderTemplate = CreateGroupHeaderTemplate();

            var itemLoader = new ItemTemplateLoader { root = this };
            var itemTemplate = new DataTemplate(itemLoader.LoadDataTemplate);
            itemLoader.parentValues = new object[] { itemTemplate, years, grid, this };
            years.ItemTemplate = itemTemplate;

            grid.Children.Add(years);

            Content = grid;
        }

        /// <summary>
        /// Looks in the page's own resources first, which include the merged Styles dictionary,
        /// then falls back to the application's resources. The indexer there throws
        /// KeyNotFoundException when neither holds the key.
        /// </summary>
        private object GetStaticResource(string key)
        {
            if (Resources.TryGetValue(key, out var value))
                return value;

            // This indexer is reached only when the page's own resources miss the key, and it
            // needs Application.Current to be set.
            return Application.Current.Resources[key];
        }
    }
}
