// Stand-in for Syncfusion.Core.XForms views (SfBorder, SfAvatarView) as plain Xamarin.Forms views.
using System.Linq;
using Xamarin.Forms;

namespace Syncfusion.XForms.Border
{
    /// <summary>Shows its Content.</summary>
    public class SfBorder : ContentView
    {
    }
}

namespace Syncfusion.XForms.AvatarView
{
    public enum InitialsType { SingleCharacter, DoubleCharacter }
    public enum AvatarShape { Circle, Square, Custom }
    public enum AvatarSize { ExtraSmall, Small, Medium, Large, ExtraLarge }

    /// <summary>Shows the initials of AvatarName.</summary>
    public class SfAvatarView : ContentView
    {
        public static readonly BindableProperty AvatarNameProperty = BindableProperty.Create(nameof(AvatarName), typeof(string), typeof(SfAvatarView), null, propertyChanged: Update);
        public static readonly BindableProperty InitialsColorProperty = BindableProperty.Create(nameof(InitialsColor), typeof(Color), typeof(SfAvatarView), Color.Default, propertyChanged: Update);

        readonly Label initials = new Label();
        InitialsType initialsType;

        public SfAvatarView() => Content = initials;

        public string AvatarName { get => (string)GetValue(AvatarNameProperty); set => SetValue(AvatarNameProperty, value); }
        public InitialsType InitialsType { get => initialsType; set { initialsType = value; Update(this, null, null); } }
        public Color InitialsColor { get => (Color)GetValue(InitialsColorProperty); set => SetValue(InitialsColorProperty, value); }
        /// <summary>
        /// AvatarShape, AvatarSize and BorderWidth are only stored here and change nothing shown,
        /// while the real SfAvatarView draws its shape, size and border from them.
        /// </summary>
        public AvatarShape AvatarShape { get; set; }
        public AvatarSize AvatarSize { get; set; }
        public double BorderWidth { get; set; } = 1;

        static void Update(BindableObject bindable, object oldValue, object newValue)
        {
            var avatar = (SfAvatarView)bindable;
            var words = (avatar.AvatarName ?? "").Split(new[] { ' ' }, System.StringSplitOptions.RemoveEmptyEntries);
            var count = avatar.InitialsType == InitialsType.DoubleCharacter ? 2 : 1;
            // Double: first letters of the first two words, or the first two letters of a single word.
            var text = words.Length > 1 ? string.Concat(words.Take(count).Select(w => w[0])) : string.Concat(words.FirstOrDefault()?.Take(count) ?? "");
            avatar.initials.Text = text.ToUpperInvariant();
            avatar.initials.TextColor = avatar.InitialsColor;
        }
    }
}
