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
            phone.StartApp().GetAwaiter().GetResult();
            var page = phone.MainThread.Run(() => System.Threading.Tasks.Task.FromResult(phone.CurrentPage)).GetAwaiter().GetResult();
            Console.WriteLine($"[phone] showing {page.GetType().FullName}");
            return 0;
        }
    }
}
