// Stand-in for Syncfusion licensing (Syncfusion.Licensing): no key is ever valid, so the
// controls run unlicensed; the refusal is reported once per process.
using System;
using System.Threading;

namespace Syncfusion.Licensing
{
    public static class SyncfusionLicenseProvider
    {
        static int reported;

        public static void RegisterLicense(string key)
        {
            if (Interlocked.Exchange(ref reported, 1) == 0)
                Console.Error.WriteLine("licence key refused: controls run unlicensed");
        }
    }
}
