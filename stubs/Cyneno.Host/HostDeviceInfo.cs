// Stand-in for the phone platform: the screen of a 360x640 phone.
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace Cyneno.Host
{
    public class HostDeviceInfo : DeviceInfo
    {
        public override Size PixelScreenSize => new Size(360, 640);

        public override Size ScaledScreenSize => new Size(360, 640);

        public override double ScalingFactor => 1;
    }
}
