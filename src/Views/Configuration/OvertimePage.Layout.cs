/*
 * Builds the overtime page in code with the same five-row layout as the days-off page. The add
 * flow runs AddCurrentDateAsOvertimeCommand, the warning shows a day-off clash, and the list shows
 * InclusionDays grouped by Year with cells from CreateInclusionDayCell.
 */
using System;
using System.Reflection;
using Syncfusion.ListView.XForms;
using Syncfusion.SfBusyIndicator.XForms;
using Syncfusion.XForms.Buttons;
using Syncfusion.XForms.Pickers;
using PrinoTra.Controls;
using PrinoTra.Converters;
using Xamarin.Forms;

namespace PrinoTra.Views.Configuration
{
	public partial class OvertimePage : ContentPage
	{
		private SfBusyIndicator busyindicator;
		private SfDatePicker datePicker;
		private Label validationLabel;
		private SfListView years;

		/// <summary>
		/// Page layout is built in code; static resources must be merged into Resources before any
		/// FindStaticResource call, or lookups fall back to application resources.
		/// </summary>
		private void InitializeComponent()
		{
			var styles = new ResourceDictionary();
			styles.SetAndLoadSource(new Uri("../../Styles/Styles.xaml", UriKind.RelativeOrAbsolute), "Styles/Styles.xaml", typeof(OvertimePage).GetTypeInfo().Assembly, null);
			var pageResources = new ResourceDictionary();
			pageResources.Add(styles);

			SetDynamicResource(VisualElement.BackgroundColorProperty, "Gray-White");
			SetBinding(Page.TitleProperty, new Binding("[OVERTIME].Value", source: Resx.ResourceLoader.Instance));
			Resources.Add(pageResources);
			Resources.Add("ThisInverseBoolConverter", new InverseBoolConverter());

			var layoutGrid = new Grid();
			layoutGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
			layoutGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
			layoutGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
			layoutGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
			layoutGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });

			busyindicator = new SfBusyIndicator();
			Grid.SetRowSpan(busyindicator, 5);
			busyindicator.SetValue(SfBusyIndicator.AnimationTypeProperty, AnimationTypes.Gear);
			busyindicator.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsLoading"));
			busyindicator.SetBinding(SfBusyIndicator.EnableAnimationProperty, new Binding("IsLoading"));
			layoutGrid.Children.Add(busyindicator);

			var instructionsLabel = new Label();
			Grid.SetRow(instructionsLabel, 0);
			instructionsLabel.SetBinding(Label.TextProperty, new Binding("[OVERTIME_INSTRUCTIONS].Value", source: Resx.ResourceLoader.Instance));
			instructionsLabel.Margin = new Thickness(8, 8, 8, 0);
			layoutGrid.Children.Add(instructionsLabel);

			var dateGrid = new Grid();
			Grid.SetRow(dateGrid, 1);
			dateGrid.Margin = new Thickness(8, 0, 8, 0);

			datePicker = new SfDatePicker();
			datePicker.SetBinding(SfDatePicker.DateProperty, new Binding("CurrentDate", BindingMode.TwoWay));
			datePicker.SetBinding(SfDatePicker.MinimumDateProperty, new Binding("MinimumDate"));
			datePicker.SetValue(SfDatePicker.PickerModeProperty, PickerMode.Dialog);
			datePicker.SetBinding(SfDatePicker.HeaderTextProperty, new Binding("[PICK_A_DAY].Value", source: Resx.ResourceLoader.Instance));
			datePicker.HeaderBackgroundColor = (Color)FindStaticResource("PrimaryDarkColor");
			datePicker.SetBinding(SfDatePicker.IsOpenProperty, new Binding("IsCurrentDateModalOpen"));
			datePicker.SetValue(SfDatePicker.ShowFooterProperty, true);
			datePicker.OKButtonTextColor = (Color)FindStaticResource("PrimaryColor");
			datePicker.CancelButtonTextColor = (Color)FindStaticResource("PrimaryColor");
			datePicker.SelectedItemTextColor = (Color)FindStaticResource("PrimaryDarkColor");
			datePicker.SetBinding(SfDatePicker.OkCommandProperty, new Binding("AddCurrentDateAsOvertimeCommand"));
			dateGrid.Children.Add(datePicker);

			var addButton = new IconButton();
			addButton.SetBinding(IconButton.TextInternalProperty, new Binding("[ADD_OVERTIME].Value", source: Resx.ResourceLoader.Instance));
			addButton.IconText = (string)FindStaticResource("Plus");
			addButton.IconFontFamily = (string)FindStaticResource("FontAwesomeIcons");
			addButton.SetBinding(SfButton.CommandProperty, new Binding("OpenCurrentDateModalCommand"));
			addButton.Style = (Style)FindStaticResource("SfButtonStylePrimary");
			addButton.WidthRequest = 300;
			addButton.Margin = new Thickness(0, 0, 0, 4);
			dateGrid.Children.Add(addButton);

			layoutGrid.Children.Add(dateGrid);

			validationLabel = new Label();
			validationLabel.SetBinding(Label.TextProperty, new Binding("[EXISTS_AS_DAY_OFF].Value", source: Resx.ResourceLoader.Instance));
			validationLabel.TextColor = Color.Red;
			Grid.SetRow(validationLabel, 2);
			validationLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsValidationVisible"));
			validationLabel.Margin = new Thickness(8, 0, 8, 0);
			layoutGrid.Children.Add(validationLabel);

			var pastDaysGrid = new Grid();
			Grid.SetRow(pastDaysGrid, 3);
			pastDaysGrid.Margin = new Thickness(8, 0, 8, 0);
			pastDaysGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
			pastDaysGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });

			var pastDaysLabel = new Label();
			Grid.SetColumn(pastDaysLabel, 0);
			pastDaysLabel.Style = (Style)FindStaticResource("CommonLabelStyle");
			pastDaysLabel.SetBinding(Label.TextProperty, new Binding("[SHOW_PAST_DAYS].Value", source: Resx.ResourceLoader.Instance));
			pastDaysLabel.HorizontalOptions = LayoutOptions.FillAndExpand;
			pastDaysLabel.Margin = new Thickness(8, 0, 0, 0);
			pastDaysGrid.Children.Add(pastDaysLabel);

			var pastDaysSwitch = new SfSwitch();
			pastDaysSwitch.SetBinding(SfSwitch.IsOnProperty, new Binding("IsPastDaysVisible", BindingMode.TwoWay));
			Grid.SetColumn(pastDaysSwitch, 1);
			pastDaysSwitch.Margin = new Thickness(8, 0);
			pastDaysSwitch.SetValue(SfSwitch.AllowIndeterminateStateProperty, false);
			pastDaysSwitch.HeightRequest = 28;
			pastDaysSwitch.SetValue(SfSwitch.VisualTypeProperty, VisualType.Cupertino);

			var commonStates = new VisualStateGroup { Name = "CommonStates" };

			var onSettings = new CupertinoSwitchSettings<OnState>();
			var onSettingsHandler = (Xamarin.Forms.Internals.IDynamicResourceHandler)onSettings;
			onSettingsHandler.SetDynamicResource(CupertinoSwitchSettings<OnState>.ThumbBorderColorProperty, "Gray-200");
			onSettingsHandler.SetDynamicResource(CupertinoSwitchSettings<OnState>.ThumbColorProperty, "Gray-White");
			onSettingsHandler.SetDynamicResource(CupertinoSwitchSettings<OnState>.TrackBorderColorProperty, "Gray-200");
			onSettingsHandler.SetDynamicResource(CupertinoSwitchSettings<OnState>.TrackColorProperty, "PrimaryColor");
			var onState = new VisualState { Name = "On" };
			onState.Setters.Add(new Setter { Property = SfSwitch.SwitchSettingsProperty, Value = onSettings });
			commonStates.States.Add(onState);

			var offSettings = new CupertinoSwitchSettings<OffState>();
			var offSettingsHandler = (Xamarin.Forms.Internals.IDynamicResourceHandler)offSettings;
			offSettingsHandler.SetDynamicResource(CupertinoSwitchSettings<OffState>.ThumbBorderColorProperty, "Gray-200");
			offSettingsHandler.SetDynamicResource(CupertinoSwitchSettings<OffState>.ThumbColorProperty, "Gray-White");
			offSettingsHandler.SetDynamicResource(CupertinoSwitchSettings<OffState>.TrackBorderColorProperty, "Gray-200");
			offSettingsHandler.SetDynamicResource(CupertinoSwitchSettings<OffState>.TrackColorProperty, "Gray-200");
			var offState = new VisualState { Name = "Off" };
			offState.Setters.Add(new Setter { Property = SfSwitch.SwitchSettingsProperty, Value = offSettings });
			commonStates.States.Add(offState);

			VisualStateManager.GetVisualStateGroups(pastDaysSwitch).Add(commonStates);
			pastDaysGrid.Children.Add(pastDaysSwitch);

			layoutGrid.Children.Add(pastDaysGrid);

			years = new SfListView();
			Grid.SetRow(years, 4);
			years.SetValue(SfListView.AutoFitModeProperty, AutoFitMode.Height);
			years.SetValue(SfListView.IsScrollBarVisibleProperty, false);
			years.SetValue(SfListView.ItemSpacingProperty, new Thickness(0));
			years.SetValue(SfListView.SelectionModeProperty, Syncfusion.ListView.XForms.SelectionMode.Multiple);
			years.VerticalOptions = LayoutOptions.FillAndExpand;
			years.SetValue(SfListView.IsStickyGroupHeaderProperty, true);
			years.SetValue(SfListView.AllowGroupExpandCollapseProperty, true);
			years.SetBinding(SfListView.ItemsSourceProperty, new Binding("InclusionDays"));

			var dataSource = new Syncfusion.DataSource.DataSource();
			dataSource.GroupDescriptors.Add(new Syncfusion.DataSource.GroupDescriptor { PropertyName = "Year" });
			years.SetValue(SfListView.DataSourceProperty, dataSource);

			years.SetValue(SfListView.GroupHeaderTemplateProperty, CreateGroupHeaderTemplate());
			years.SetValue(SfListView.ItemTemplateProperty, new DataTemplate(CreateInclusionDayCell));

			layoutGrid.Children.Add(years);

			Content = layoutGrid;
		}

		private object FindStaticResource(string key)
		{
			if (Resources.TryGetValue(key, out object value))
				return value;
			// Throws KeyNotFoundException when neither page nor application resources hold the
			// key.
			return Application.Current.Resources[key];
		}
	}
}
