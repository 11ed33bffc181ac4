// Stand-in for Syncfusion SfPopupLayout (Syncfusion.SfPopupLayout.XForms): shows its Content and,
// while IsOpen, the PopupView's header and content templates with accept / decline buttons below.
using System.Windows.Input;
using Syncfusion.XForms.Internals;
using Xamarin.Forms;

namespace Syncfusion.XForms.PopupLayout
{
    /// <summary>Describes the popup; its views take the layout's BindingContext.</summary>
    public class PopupView : View
    {
        public static readonly BindableProperty AcceptCommandProperty = BindableProperty.Create(nameof(AcceptCommand), typeof(ICommand), typeof(PopupView));
        public static readonly BindableProperty AcceptButtonTextProperty = BindableProperty.Create(nameof(AcceptButtonText), typeof(string), typeof(PopupView), "Accept");
        public static readonly BindableProperty DeclineButtonTextProperty = BindableProperty.Create(nameof(DeclineButtonText), typeof(string), typeof(PopupView), "Decline");

        public DataTemplate HeaderTemplate { get; set; }
        public DataTemplate ContentTemplate { get; set; }
        public ICommand AcceptCommand { get => (ICommand)GetValue(AcceptCommandProperty); set => SetValue(AcceptCommandProperty, value); }
        public string AcceptButtonText { get => (string)GetValue(AcceptButtonTextProperty); set => SetValue(AcceptButtonTextProperty, value); }
        public string DeclineButtonText { get => (string)GetValue(DeclineButtonTextProperty); set => SetValue(DeclineButtonTextProperty, value); }
        public bool ShowFooter { get; set; } = true;
        /// <summary>
        /// ShowCloseButton and HeaderHeight are only stored, so no close button is drawn and the
        /// header takes its natural height, while the real popup draws a close button when
        /// ShowCloseButton is true and sizes its header by HeaderHeight.
        /// </summary>
        public bool ShowCloseButton { get; set; } = true;
        public double HeaderHeight { get; set; }
    }

    [ContentProperty(nameof(Content))]
    public class SfPopupLayout : StackLayout
    {
        public static readonly BindableProperty ContentProperty = BindableProperty.Create(nameof(Content), typeof(View), typeof(SfPopupLayout), propertyChanged: Update);
        public static readonly BindableProperty PopupViewProperty = BindableProperty.Create(nameof(PopupView), typeof(PopupView), typeof(SfPopupLayout), propertyChanged: Update);
        public static readonly BindableProperty IsOpenProperty = BindableProperty.Create(nameof(IsOpen), typeof(bool), typeof(SfPopupLayout), false, BindingMode.TwoWay, propertyChanged: Update);

        public View Content { get => (View)GetValue(ContentProperty); set => SetValue(ContentProperty, value); }
        public PopupView PopupView { get => (PopupView)GetValue(PopupViewProperty); set => SetValue(PopupViewProperty, value); }
        public bool IsOpen { get => (bool)GetValue(IsOpenProperty); set => SetValue(IsOpenProperty, value); }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            if (PopupView != null)
                SetInheritedBindingContext(PopupView, BindingContext);
        }

        static void Update(BindableObject bindable, object oldValue, object newValue) =>
            ViewFactory.OnMainThread(((SfPopupLayout)bindable).Arrange);

        void Arrange()
        {
            var popup = PopupView;
            if (popup != null)
                SetInheritedBindingContext(popup, BindingContext);
            Children.Clear();
            if (Content != null)
                Children.Add(Content);
            if (!IsOpen || popup == null)
                return;
            var panel = new StackLayout();
            foreach (var template in new[] { popup.HeaderTemplate, popup.ContentTemplate })
                if (template != null)
                    panel.Children.Add(ViewFactory.Create(template, null, this, inherit: true));
            if (popup.ShowFooter)
            {
                var accept = new Button();
                accept.SetBinding(Button.TextProperty, new Binding(nameof(PopupView.AcceptButtonText), source: popup));
                accept.Clicked += (s, e) =>
                {
                    if (popup.AcceptCommand?.CanExecute(null) == true)
                        popup.AcceptCommand.Execute(null);
                    IsOpen = false;
                };
                var decline = new Button();
                decline.SetBinding(Button.TextProperty, new Binding(nameof(PopupView.DeclineButtonText), source: popup));
                decline.Clicked += (s, e) => IsOpen = false;
                panel.Children.Add(new StackLayout { Orientation = StackOrientation.Horizontal, Children = { accept, decline } });
            }
            // The popup panel is stacked below Content as another child, while the real popup
            // floats over the page.
            Children.Add(panel);
        }
    }
}
