// Stand-in for Syncfusion SfListView (Syncfusion.SfListView.XForms): a plain stack of item views
// made from ItemTemplate, grouped by DataSource.GroupDescriptors under GroupHeaderTemplate headers.
using System;
using System.Collections;
using System.Collections.Specialized;
using System.Linq;
using Syncfusion.XForms.Internals;
using SfDataSource = Syncfusion.DataSource.DataSource;
using Xamarin.Forms;

namespace Syncfusion.ListView.XForms
{
    public enum AutoFitMode { None, Height, DynamicHeight }
    public enum SelectionMode { None, Single, SingleDeselect, Multiple }
    public enum TouchGesture { Tap, DoubleTap, Hold }

    public class SwipeEndedEventArgs : EventArgs
    {
        public SwipeEndedEventArgs(object itemData, int itemIndex)
        {
            ItemData = itemData;
            ItemIndex = itemIndex;
        }

        public object ItemData { get; }
        public int ItemIndex { get; }
    }

    public class SfListView : ContentView
    {
        static BindableProperty Create<T>(string name, T defaultValue = default, bool rebuild = false) =>
            BindableProperty.Create(name, typeof(T), typeof(SfListView), defaultValue, propertyChanged: rebuild ? (b, o, n) => ((SfListView)b).Changed(o, n) : (BindableProperty.BindingPropertyChangedDelegate)null);

        public static readonly BindableProperty ItemsSourceProperty = Create<IEnumerable>(nameof(ItemsSource), rebuild: true);
        public static readonly BindableProperty ItemTemplateProperty = Create<DataTemplate>(nameof(ItemTemplate), rebuild: true);
        public static readonly BindableProperty GroupHeaderTemplateProperty = Create<DataTemplate>(nameof(GroupHeaderTemplate), rebuild: true);
        public static readonly BindableProperty LeftSwipeTemplateProperty = Create<DataTemplate>(nameof(LeftSwipeTemplate), rebuild: true);
        public static readonly BindableProperty RightSwipeTemplateProperty = Create<DataTemplate>(nameof(RightSwipeTemplate), rebuild: true);
        public static readonly BindableProperty AllowSwipingProperty = Create(nameof(AllowSwiping), false, true);
        public static readonly BindableProperty DataSourceProperty = BindableProperty.Create(nameof(DataSource), typeof(SfDataSource), typeof(SfListView),
            propertyChanged: (b, o, n) => ((SfListView)b).Changed(o, n), defaultValueCreator: b => new SfDataSource());
        /// <summary>
        /// AutoFitMode, SelectionMode, SelectionGesture, ItemSpacing and the scrolling,
        /// sticky-header and expand-collapse settings are only stored, as is
        /// SelectionBackgroundColor: no item can be selected, spaced, scrolled or collapsed here,
        /// while the real list view does so by these settings.
        /// </summary>
        public static readonly BindableProperty AutoFitModeProperty = Create(nameof(AutoFitMode), AutoFitMode.None);
        public static readonly BindableProperty SelectionModeProperty = Create(nameof(SelectionMode), SelectionMode.Single);
        public static readonly BindableProperty SelectionGestureProperty = Create(nameof(SelectionGesture), TouchGesture.Tap);
        public static readonly BindableProperty ItemSpacingProperty = Create(nameof(ItemSpacing), new Thickness(0));
        public static readonly BindableProperty IsScrollBarVisibleProperty = Create(nameof(IsScrollBarVisible), true);
        public static readonly BindableProperty IsScrollingEnabledProperty = Create(nameof(IsScrollingEnabled), true);
        public static readonly BindableProperty IsStickyGroupHeaderProperty = Create(nameof(IsStickyGroupHeader), false);
        public static readonly BindableProperty AllowGroupExpandCollapseProperty = Create(nameof(AllowGroupExpandCollapse), false);

        readonly StackLayout stack = new StackLayout { Spacing = 0 };
        EventHandler<SwipeEndedEventArgs> swipeEnded;

        public SfListView()
        {
            Content = stack;
            Changed(null, DataSource);
        }

        /// <summary>Raised by an item's "Swipe" button (a text screen cannot swipe) when AllowSwiping.</summary>
        public event EventHandler<SwipeEndedEventArgs> SwipeEnded
        {
            add { swipeEnded += value; Rebuild(); }
            remove { swipeEnded -= value; Rebuild(); }
        }

        public IEnumerable ItemsSource { get => (IEnumerable)GetValue(ItemsSourceProperty); set => SetValue(ItemsSourceProperty, value); }
        public DataTemplate ItemTemplate { get => (DataTemplate)GetValue(ItemTemplateProperty); set => SetValue(ItemTemplateProperty, value); }
        public DataTemplate GroupHeaderTemplate { get => (DataTemplate)GetValue(GroupHeaderTemplateProperty); set => SetValue(GroupHeaderTemplateProperty, value); }
        public DataTemplate LeftSwipeTemplate { get => (DataTemplate)GetValue(LeftSwipeTemplateProperty); set => SetValue(LeftSwipeTemplateProperty, value); }
        public DataTemplate RightSwipeTemplate { get => (DataTemplate)GetValue(RightSwipeTemplateProperty); set => SetValue(RightSwipeTemplateProperty, value); }
        public bool AllowSwiping { get => (bool)GetValue(AllowSwipingProperty); set => SetValue(AllowSwipingProperty, value); }
        public SfDataSource DataSource { get => (SfDataSource)GetValue(DataSourceProperty); set => SetValue(DataSourceProperty, value); }
        public AutoFitMode AutoFitMode { get => (AutoFitMode)GetValue(AutoFitModeProperty); set => SetValue(AutoFitModeProperty, value); }
        public SelectionMode SelectionMode { get => (SelectionMode)GetValue(SelectionModeProperty); set => SetValue(SelectionModeProperty, value); }
        public TouchGesture SelectionGesture { get => (TouchGesture)GetValue(SelectionGestureProperty); set => SetValue(SelectionGestureProperty, value); }
        public Color SelectionBackgroundColor { get; set; }
        public Thickness ItemSpacing { get => (Thickness)GetValue(ItemSpacingProperty); set => SetValue(ItemSpacingProperty, value); }
        public bool IsScrollBarVisible { get => (bool)GetValue(IsScrollBarVisibleProperty); set => SetValue(IsScrollBarVisibleProperty, value); }
        public bool IsScrollingEnabled { get => (bool)GetValue(IsScrollingEnabledProperty); set => SetValue(IsScrollingEnabledProperty, value); }
        public bool IsStickyGroupHeader { get => (bool)GetValue(IsStickyGroupHeaderProperty); set => SetValue(IsStickyGroupHeaderProperty, value); }
        public bool AllowGroupExpandCollapse { get => (bool)GetValue(AllowGroupExpandCollapseProperty); set => SetValue(AllowGroupExpandCollapseProperty, value); }

        // Follows collection changes of the items source and of the group descriptors.
        void Changed(object oldValue, object newValue)
        {
            if (oldValue is INotifyCollectionChanged oldCollection)
                oldCollection.CollectionChanged -= OnCollectionChanged;
            if (oldValue is SfDataSource oldSource)
                oldSource.GroupDescriptors.CollectionChanged -= OnCollectionChanged;
            if (newValue is INotifyCollectionChanged newCollection)
                newCollection.CollectionChanged += OnCollectionChanged;
            if (newValue is SfDataSource newSource)
                newSource.GroupDescriptors.CollectionChanged += OnCollectionChanged;
            Rebuild();
        }

        void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e) => Rebuild();

        void Rebuild() => ViewFactory.OnMainThread(Build);

        void Build()
        {
            var items = ItemsSource?.Cast<object>().ToList() ?? new System.Collections.Generic.List<object>();
            var groups = DataSource?.Group(items);
            stack.Children.Clear();
            if (groups == null)
                AddItems(items, items);
            else
                foreach (var group in groups)
                {
                    stack.Children.Add(ViewFactory.Create(GroupHeaderTemplate, group, this));
                    AddItems(group.Items, items);
                }
        }

        void AddItems(IList group, IList all)
        {
            foreach (var item in group)
            {
                stack.Children.Add(ViewFactory.Create(ItemTemplate, item, this));
                if (!AllowSwiping)
                    continue;
                // The swipe templates are always shown below each item while AllowSwiping is true,
                // while the real list view shows them only beside an item that is being swiped.
                foreach (var template in new[] { LeftSwipeTemplate, RightSwipeTemplate }.Where(t => t != null))
                    stack.Children.Add(ViewFactory.Create(template, item, this));
                if (swipeEnded != null)
                {
                    var swipe = new Button { Text = "Swipe" };
                    swipe.Clicked += (s, e) => swipeEnded?.Invoke(this, new SwipeEndedEventArgs(item, all.IndexOf(item)));
                    stack.Children.Add(swipe);
                }
            }
        }
    }
}
