// Part of the phone stand-in, compiled into each stand-in that keeps files on the device: the
// device folder is $DEVICE_DATA (read on every call) or a "device" folder under the local
// application data.
using System;
using System.IO;

internal static class DeviceFolder
{
    public static string Combine(string name)
    {
        var device = Environment.GetEnvironmentVariable("DEVICE_DATA");
        if (string.IsNullOrEmpty(device))
            device = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "device");
        return Path.Combine(device, name);
    }
}
