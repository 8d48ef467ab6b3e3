using Xamarin.Forms;

namespace Cyneno
{
    public class DFCScrollView : ScrollView
    {
        /// <summary>
        /// Read by the Android renderer: false turns off the over-scroll glow.
        /// </summary>
        public bool IsOverScrollEnabledOnAndroid { get; set; } = true;
    }
}
