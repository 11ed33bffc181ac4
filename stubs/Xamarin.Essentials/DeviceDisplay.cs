// Stand-in for Xamarin.Essentials' DeviceDisplay: a portrait phone screen (1080x1920, density 2.625);
// setting MainDisplayInfo (e.g. a rotation) raises MainDisplayInfoChanged.
using System;

namespace Xamarin.Essentials
{
    public enum DisplayOrientation { Unknown, Portrait, Landscape }

    public enum DisplayRotation { Unknown, Rotation0, Rotation90, Rotation180, Rotation270 }

    public readonly struct DisplayInfo
    {
        public DisplayInfo(double width, double height, double density, DisplayOrientation orientation, DisplayRotation rotation)
        {
            Width = width;
            Height = height;
            Density = density;
            Orientation = orientation;
            Rotation = rotation;
        }

        public double Width { get; }
        public double Height { get; }
        public double Density { get; }
        public DisplayOrientation Orientation { get; }
        public DisplayRotation Rotation { get; }
    }

    public class DisplayInfoChangedEventArgs : EventArgs
    {
        public DisplayInfoChangedEventArgs(DisplayInfo displayInfo) => DisplayInfo = displayInfo;

        public DisplayInfo DisplayInfo { get; }
    }

    public static class DeviceDisplay
    {
        private static DisplayInfo mainDisplayInfo =
            new DisplayInfo(1080, 1920, 2.625, DisplayOrientation.Portrait, DisplayRotation.Rotation0);

        public static event EventHandler<DisplayInfoChangedEventArgs> MainDisplayInfoChanged;

        public static DisplayInfo MainDisplayInfo
        {
            get => mainDisplayInfo;
            set
            {
                mainDisplayInfo = value;
                MainDisplayInfoChanged?.Invoke(null, new DisplayInfoChangedEventArgs(value));
            }
        }
    }
}
