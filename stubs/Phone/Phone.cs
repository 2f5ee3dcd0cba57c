// Stand-in for the phone: sets up the Forms platform as the Android head does.
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace GalbeRio.Stubs.Phone
{
    /// <summary>The phone the app runs on; tests and drivers start the app through it.</summary>
    public class Phone
    {
        static Phone _booted;

        public MainThread MainThread { get; } = new MainThread();

        public Alerts Alerts { get; private set; }

        /// <summary>Sets up the Forms platform once per process and returns the phone.</summary>
        public static Phone Boot()
        {
            if (_booted != null)
            {
                return _booted;
            }
            var phone = new Phone();
            Device.PlatformServices = new PlatformServices(phone.MainThread);
            Device.Info = new PhoneDeviceInfo();
            DependencyService.Register<ISystemResourcesProvider, SystemResourcesProvider>();
            phone.Alerts = new Alerts();
            DependencyService.Register<GalbeRio.Common.Interfaces.IDeviceController, PhoneDeviceController>();
            return _booted = phone;
        }
    }

    class PhoneDeviceInfo : DeviceInfo
    {
        public override Size PixelScreenSize => new Size(1080, 1920);
        public override Size ScaledScreenSize => new Size(411, 731);
        public override double ScalingFactor => 2.625;
    }
}
