namespace Cyneno
{
    /// <summary>
    /// 1-tap wizard metrics.
    /// </summary>
    public static class CynenoDesignOneTap
    {
        public static readonly CynenoDesignRectangle HeaderLayout = new CynenoDesignRectangle(0, 0, 360, 176);
        public static readonly CynenoDesignRectangle CategorySelectLayout = new CynenoDesignRectangle(0, 0, 360, 40);
        // Underline under the chosen category, Y counted up from the item's bottom.
        public static readonly CynenoDesignRectangle CategoryBottomView = new CynenoDesignRectangle(0, 4, 24, 3);

        public static readonly CynenoDesignValue CategoryItemPaddingHorizontal = new CynenoDesignValue(12);
        public static readonly CynenoDesignValue CategoryLabelFontSize = new CynenoDesignValue(13);
    }
}
