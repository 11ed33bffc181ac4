// Stand-in for Syncfusion SfPullToRefresh (Syncfusion.SfPullToRefresh.XForms): shows
// PullableContent under a "Pull to refresh" button that stands in for the pull gesture.
using System.Windows.Input;
using Xamarin.Forms;

namespace Syncfusion.SfPullToRefresh.XForms
{
    [ContentProperty(nameof(PullableContent))]
    public class SfPullToRefresh : ContentView
    {
        public static readonly BindableProperty PullableContentProperty = BindableProperty.Create(nameof(PullableContent), typeof(View), typeof(SfPullToRefresh),
            propertyChanged: (b, o, n) => ((SfPullToRefresh)b).Place((View)o, (View)n));
        public static readonly BindableProperty RefreshCommandProperty = BindableProperty.Create(nameof(RefreshCommand), typeof(ICommand), typeof(SfPullToRefresh));
        public static readonly BindableProperty IsRefreshingProperty = BindableProperty.Create(nameof(IsRefreshing), typeof(bool), typeof(SfPullToRefresh), false, BindingMode.TwoWay,
            propertyChanged: (b, o, n) => ((SfPullToRefresh)b).pull.Text = (bool)n ? "Refreshing..." : "Pull to refresh");

        readonly Button pull = new Button { Text = "Pull to refresh" };
        readonly Grid grid = new Grid { RowSpacing = 0 };

        public SfPullToRefresh()
        {
            // A pull while refreshing is ignored; otherwise IsRefreshing turns true and the command runs.
            pull.Clicked += (s, e) =>
            {
                if (IsRefreshing || RefreshCommand?.CanExecute(null) == false)
                    return;
                IsRefreshing = true;
                RefreshCommand?.Execute(null);
            };
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
            grid.Children.Add(pull, 0, 0);
            Content = grid;
        }

        public View PullableContent { get => (View)GetValue(PullableContentProperty); set => SetValue(PullableContentProperty, value); }
        public ICommand RefreshCommand { get => (ICommand)GetValue(RefreshCommandProperty); set => SetValue(RefreshCommandProperty, value); }
        public bool IsRefreshing { get => (bool)GetValue(IsRefreshingProperty); set => SetValue(IsRefreshingProperty, value); }
        /// <summary>
        /// These sizes and thresholds are only stored, while the real control uses them to measure
        /// the pull and to size the refresh indicator.
        /// </summary>
        public double PullingThreshold { get; set; }
        public double RefreshContentHeight { get; set; }
        public double RefreshContentWidth { get; set; }
        public double RefreshContentThreshold { get; set; }

        void Place(View oldContent, View newContent)
        {
            if (oldContent != null)
                grid.Children.Remove(oldContent);
            if (newContent != null)
                grid.Children.Add(newContent, 0, 1);
        }
    }
}
