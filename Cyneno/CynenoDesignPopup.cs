namespace Cyneno
{
    /// <summary>
    /// Popup metrics; FromBottom rectangles count Y up from the bottom edge.
    /// </summary>
    public static class CynenoDesignPopup
    {
        public static readonly CynenoDesignRectangle AlertFastLogin = new CynenoDesignRectangle(0, 360, 360, 360);
        public static readonly CynenoDesignRectangle DayOfWeekLayout = new CynenoDesignRectangle(0, 320, 360, 320);

        public static readonly CynenoDesignValue MaximumScrollDialogHeight = new CynenoDesignValue(480);
    }
}
