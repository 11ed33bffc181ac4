// Stand-in for Syncfusion SfBusyIndicator (Syncfusion.SfBusyIndicator.XForms): a plain, empty
// view; its animation settings have no effect on a text screen.
using Xamarin.Forms;

namespace Syncfusion.SfBusyIndicator.XForms
{
    public enum AnimationTypes { Ball, Battery, DoubleCircle, ECG, Gear, Globe, HorizontalPulsingBox, MovieTimer, Print, Rectangle, RollingBall, SingleCircle, SlicedCircle, ZoomingTarget, Box }

    public class SfBusyIndicator : ContentView
    {
        public static readonly BindableProperty AnimationTypeProperty = BindableProperty.Create(nameof(AnimationType), typeof(AnimationTypes), typeof(SfBusyIndicator), AnimationTypes.Ball);
        public static readonly BindableProperty EnableAnimationProperty = BindableProperty.Create(nameof(EnableAnimation), typeof(bool), typeof(SfBusyIndicator), true);
        public static readonly BindableProperty IsBusyProperty = BindableProperty.Create(nameof(IsBusy), typeof(bool), typeof(SfBusyIndicator), false);

        public AnimationTypes AnimationType { get => (AnimationTypes)GetValue(AnimationTypeProperty); set => SetValue(AnimationTypeProperty, value); }
        public bool EnableAnimation { get => (bool)GetValue(EnableAnimationProperty); set => SetValue(EnableAnimationProperty, value); }
        /// <summary>
        /// IsBusy only stores its value here and nothing is drawn either way, while the real
        /// indicator shows and runs its animation only while IsBusy is true.
        /// </summary>
        public bool IsBusy { get => (bool)GetValue(IsBusyProperty); set => SetValue(IsBusyProperty, value); }
    }
}
