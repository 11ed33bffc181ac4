/*
 * Builds the button's displayed Text from two bindable strings: an icon glyph and a caption.
 * Changes to either IconTextProperty or TextInternalProperty call UpdateText, so Text is rebuilt
 * whenever either of them changes.
 */
using Syncfusion.XForms.Buttons;
using Xamarin.Forms;

namespace PrinoTra.Controls
{
    /// <summary>
    /// A button whose text is an icon-font glyph (IconText) followed by TextInternal.
    /// </summary>
    public class IconButton : SfButton
    {
        public static readonly BindableProperty TextInternalProperty =
            BindableProperty.Create(nameof(TextInternal), typeof(string), typeof(IconButton), null, propertyChanged: UpdateText);
        public static readonly BindableProperty IconTextProperty =
            BindableProperty.Create(nameof(IconText), typeof(string), typeof(IconButton), null, propertyChanged: UpdateText);
        public static readonly BindableProperty IconFontFamilyProperty =
            BindableProperty.Create(nameof(IconFontFamily), typeof(string), typeof(IconButton));

        public string TextInternal { get => (string)GetValue(TextInternalProperty); set => SetValue(TextInternalProperty, value); }
        public string IconText { get => (string)GetValue(IconTextProperty); set => SetValue(IconTextProperty, value); }
        public string IconFontFamily { get => (string)GetValue(IconFontFamilyProperty); set => SetValue(IconFontFamilyProperty, value); }

        private static void UpdateText(BindableObject bindable, object oldValue, object newValue)
        {
            var button = (IconButton)bindable;
            // An empty or null IconText yields just TextInternal. Otherwise the glyph and the
            // caption are joined by two spaces, so IconText "+" with TextInternal "Add" gives "+
            // Add". A glyph with a null caption gives the glyph followed by two trailing spaces.
            button.Text = string.IsNullOrEmpty(button.IconText) ? button.TextInternal : $"{button.IconText}  {button.TextInternal}";
        }
    }
}
