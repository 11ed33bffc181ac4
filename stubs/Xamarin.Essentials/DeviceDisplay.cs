// Stand-in for Xamarin.Essentials' DeviceDisplay: the phone stand-in's display, always portrait; it
// never turns, so MainDisplayInfoChanged is never raised.
using System;

namespace Xamarin.Essentials
{
    public enum DisplayOrientation { Unknown, Portrait, Landscape }

    /// <summary>
    /// Holds only the orientation, unlike the Xamarin.Essentials struct, which also carries width,
    /// height, density and rotation.
    /// </summary>
    public readonly struct DisplayInfo
    {
        public DisplayInfo(DisplayOrientation orientation) => Orientation = orientation;

        public DisplayOrientation Orientation { get; }
    }

    public class DisplayInfoChangedEventArgs : EventArgs
    {
        public DisplayInfoChangedEventArgs(DisplayInfo displayInfo) => DisplayInfo = displayInfo;

        public DisplayInfo DisplayInfo { get; }
    }

    public static class DeviceDisplay
    {
        public static DisplayInfo MainDisplayInfo { get; } = new DisplayInfo(DisplayOrientation.Portrait);

#pragma warning disable CS0067 // the display never turns
        public static event EventHandler<DisplayInfoChangedEventArgs> MainDisplayInfoChanged;
#pragma warning restore CS0067
    }
}
