namespace Cyneno
{
    public static class DFDevice
    {
        /// <summary>Screen width used to measure list cells; the host may set it.</summary>
        public static double DeviceWidth { get; set; } = 360;
    }
}
