/*
 * Fixed metrics for the goal-set overview: a centered create button with its shadow, icon and
 * label, and the margins and corner radius of the overview. They are held as CynenoDesignRectangle
 * and CynenoDesignValue instances.
 */
namespace Cyneno
{
    /// <summary>
    /// Goal-set overview metrics; the icon, label and shadow are placed from the create button's corner.
    /// </summary>
    public static class CynenoDesignOverview
    {
        /// <summary>
        /// 280 wide at X 40, so it ends at 320 and is centered on 180.
        /// </summary>
        public static readonly CynenoDesignRectangle OneTapAddButton = new CynenoDesignRectangle(40, 88, 280, 56);
        /// <summary>
        /// It is 10 wider on each side, since 300 = 280 + 20, and runs from 6 to 70, which is 14
        /// past the button's bottom at 56.
        /// </summary>
        public static readonly CynenoDesignRectangle OneTapAddButtonShadow = new CynenoDesignRectangle(-10, 6, 300, 64);
        /// <summary>
        /// 8 + 40 + 8 = 56 fills the button's height. The label starts at 56 and ends at 264, 16
        /// short of the button's width of 280.
        /// </summary>
        public static readonly CynenoDesignRectangle OneTapAddIcon = new CynenoDesignRectangle(8, 8, 40, 40);
        public static readonly CynenoDesignRectangle OneTapAddLabel = new CynenoDesignRectangle(56, 8, 208, 40);

        public static readonly CynenoDesignValue DetailOverviewHeaderCornerRadius = new CynenoDesignValue(16);
        public static readonly CynenoDesignValue DetailOverviewMarginBottom = new CynenoDesignValue(120);
        public static readonly CynenoDesignValue DetailOverviewMarginHorizontal = new CynenoDesignValue(20);
        public static readonly CynenoDesignValue DetailOverviewMarginVertical = new CynenoDesignValue(12);
        public static readonly CynenoDesignValue OneTapAddButtonFontSize = new CynenoDesignValue(18);
        public static readonly CynenoDesignValue OneTapAddIconPadding = new CynenoDesignValue(8);
    }
}
