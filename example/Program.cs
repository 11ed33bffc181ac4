// The host: starts the app on the phone stand-in (text screen, commands from standard input).
namespace PrinoTra.Example
{
    public static class Program
    {
        public static void Main() => Platform.Phone.RunConsole(() => new PrinoTra.App());
    }
}
