/*
 * Fixed metrics for the stats pages and the stats detail pages, held as CynenoDesignRectangle and
 * CynenoDesignValue instances plus plain doubles. The header, the scroll starts and the
 * completed-item cells line up as the sums below show.
 */
namespace Cyneno
{
    /// <summary>
    /// Stats page and stats detail page metrics.
    /// </summary>
    public static class CynenoDesignStats
    {
        /// <summary>
        /// The header spans Y 80–144, and both scroll starts of 152 leave 8 below it.
        /// </summary>
        public static readonly CynenoDesignRectangle StatsHeaderLabel = new CynenoDesignRectangle(24, 80, 312, 64);
        /// <summary>
        /// Spans 296–344 and 72–120.
        /// </summary>
        public static readonly CynenoDesignRectangle StatsTopButton = new CynenoDesignRectangle(296, 72, 48, 48);
        /// <summary>
        /// Its row height of 72 matches CynenoDesignItem.ItemHeight.
        /// </summary>
        public static readonly CynenoDesignRectangle StatsHabitItem = new CynenoDesignRectangle(0, 0, 360, 72);
        /// <summary>
        /// It ends at 144 like the header, and StatsHabitScrollStartY of 152 is 8 below it.
        /// </summary>
        public static readonly CynenoDesignRectangle StatsHabitWeeklyDaySelectIndicator = new CynenoDesignRectangle(0, 80, 360, 64);
        // Completed habit rows and the completed group headers, from the cell's corner.
        public static readonly CynenoDesignRectangle StatsHabitCompletedItemBulletPoint = new CynenoDesignRectangle(28, 0, 8, 8);
        /// <summary>
        /// Starts 12 past the bullet's end at 36 and ends at 336, and its height is 0.
        /// </summary>
        public static readonly CynenoDesignRectangle StatsHabitCompletedItemDescription = new CynenoDesignRectangle(48, 0, 288, 0);
        public static readonly CynenoDesignRectangle StatsTaskCompletedGroupHeaderItem = new CynenoDesignRectangle(0, 0, 360, 48);
        /// <summary>
        /// Both labels sit at Y 12–36 in the 48 header, 12 from the top and the bottom. The date
        /// spans 24–224 and the count spans 256–336, leaving 24 on the right.
        /// </summary>
        public static readonly CynenoDesignRectangle StatsTaskCompletedGroupHeaderDateLabel = new CynenoDesignRectangle(24, 12, 200, 24);
        public static readonly CynenoDesignRectangle StatsTaskCompletedGroupHeaderItemsLabel = new CynenoDesignRectangle(256, 12, 80, 24);

        public static readonly CynenoDesignValue ProgressTitleFontSize = new CynenoDesignValue(20);
        public static readonly CynenoDesignValue StatsDetailPageScrollBottomMargin = new CynenoDesignValue(40);
        public static readonly CynenoDesignValue StatsDetailPageTitleFontSize = new CynenoDesignValue(20);
        public static readonly CynenoDesignValue StatsHabitCompletedItemPaddingVertical = new CynenoDesignValue(6);
        public static readonly CynenoDesignValue StatsHabitScrollStartY = new CynenoDesignValue(152);
        public static readonly CynenoDesignValue StatsHeaderLabelFontSize = new CynenoDesignValue(22);
        public static readonly CynenoDesignValue StatsMarginBottom = new CynenoDesignValue(80);
        public static readonly CynenoDesignValue StatsMarginTop = new CynenoDesignValue(16);
        public static readonly CynenoDesignValue StatsMarginVertical = new CynenoDesignValue(12);
        public static readonly CynenoDesignValue StatsScrollStartY = new CynenoDesignValue(152);
        public static readonly CynenoDesignValue StatsTaskCompletedDescriptionLabelFontSize = new CynenoDesignValue(14);
        public static readonly CynenoDesignValue StatsTaskCompletedGroupHeaderDateLabelFontSize = new CynenoDesignValue(15);
        public static readonly CynenoDesignValue StatsTaskCompletedGroupHeaderItemsLabelFontSize = new CynenoDesignValue(12);
        public static readonly CynenoDesignValue StatsTaskCompletedScrollStartY = new CynenoDesignValue(80);

        public const double StatsHeaderLabelLineHeight = 1.1;
        public const double StatsTaskCompletedDescriptionLabelLineHeight = 1.2;
        public const double StatsTaskCompletedGroupHeaderItemsLabelLetterSpacing = 0.5;
    }
}
