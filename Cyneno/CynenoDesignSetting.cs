/*
 * Settings page values, ScrollStartY of 80 and a title font size of 22, held as CynenoDesignValue
 * instances.
 */
namespace Cyneno
{
    /// <summary>
    /// Settings page metrics.
    /// </summary>
    public static class CynenoDesignSetting
    {
        public static readonly CynenoDesignValue ScrollStartY = new CynenoDesignValue(80);
        public static readonly CynenoDesignValue SettingTitleFontSize = new CynenoDesignValue(22);
    }
}
