/*
 * Shows an image embedded in this assembly as the view's Content, chosen by file name.
 */
using Xamarin.Forms;

namespace PrinoTra.Controls
{
    /// <summary>
    /// Shows an SVG embedded under Images/ by its file name, e.g. "Success.svg".
    /// </summary>
    public class SVGImage : ContentView
    {
        public static readonly BindableProperty SourceProperty =
            BindableProperty.Create(nameof(Source), typeof(string), typeof(SVGImage), null, propertyChanged: OnSourceChanged);

        public string Source { get => (string)GetValue(SourceProperty); set => SetValue(SourceProperty, value); }

        private static void OnSourceChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var image = (SVGImage)bindable;
            // The resource name is "PrinoTra.Images." plus the name, looked up in this assembly,
            // so "Success.svg" becomes "PrinoTra.Images.Success.svg". A null Source clears
            // Content.
            image.Content = newValue == null ? null : new Image { Source = ImageSource.FromResource($"PrinoTra.Images.{newValue}", typeof(SVGImage).Assembly) };
        }
    }
}
