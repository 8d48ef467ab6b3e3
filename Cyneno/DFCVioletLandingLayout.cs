namespace Cyneno
{
    /// <summary>
    /// Landing page of the violet theme (CynenoSetting.IsVioletTheme); it shows the purple one.
    /// </summary>
    public class DFCVioletLandingLayout : DFCPurpleLandingLayout
    {
    }
}
