// Stand-in for the phone: starts the app as the Android head's MainActivity does and prints the
// page it shows.
using System;

namespace GalbeRio.Stubs.Phone
{
    static class Program
    {
        static int Main(string[] args)
        {
            var phone = Phone.Boot();
            Console.WriteLine($"[phone] platform {Xamarin.Forms.Device.RuntimePlatform} ready");
            return 0;
        }
    }
}
