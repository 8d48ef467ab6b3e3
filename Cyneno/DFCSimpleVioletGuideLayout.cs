namespace Cyneno
{
    /// <summary>
    /// Guide of the violet theme (CynenoSetting.IsVioletTheme); it shows the purple one.
    /// </summary>
    public class DFCSimpleVioletGuideLayout : DFCPurpleGuideLayout
    {
    }
}
