/*
 * Fixed list page metrics, held as CynenoDesignRectangle and CynenoDesignValue instances. Many of
 * the boxes line up edge to edge, as the sums below show.
 */
namespace Cyneno
{
    /// <summary>
    /// Dream, habit, task and Today list page metrics; FromBottom rectangles count Y up from the bottom edge.
    /// </summary>
    public static class CynenoDesignItemList
    {
        /// <summary>
        /// Dream, habit and task backgrounds share one 360 by 220 box.
        /// </summary>
        public static readonly CynenoDesignRectangle DreamBackgroundImage = new CynenoDesignRectangle(0, 0, 360, 220);
        public static readonly CynenoDesignRectangle HabitBackgroundImage = new CynenoDesignRectangle(0, 0, 360, 220);
        public static readonly CynenoDesignRectangle TaskBackgroundImage = new CynenoDesignRectangle(0, 0, 360, 220);
        /// <summary>
        /// The three info buttons share the box 248–288 by 28–68, and InfoButtonPadding of 10
        /// leaves a 20 square inside.
        /// </summary>
        public static readonly CynenoDesignRectangle InfoButtonDream = new CynenoDesignRectangle(248, 28, 40, 40);
        public static readonly CynenoDesignRectangle InfoButtonHabit = new CynenoDesignRectangle(248, 28, 40, 40);
        public static readonly CynenoDesignRectangle InfoButtonTask = new CynenoDesignRectangle(248, 28, 40, 40);
        /// <summary>
        /// Select-all ends at X 56, where EditLabel starts, and its padding of 12 leaves a 24
        /// square in the 48 button.
        /// </summary>
        public static readonly CynenoDesignRectangle SelectAllButton = new CynenoDesignRectangle(8, 24, 48, 48);
        public static readonly CynenoDesignRectangle EditLabel = new CynenoDesignRectangle(56, 24, 160, 48);
        /// <summary>
        /// The add box spans Y 84–136, and ListTaskY of 144 puts the task list 8 below it.
        /// </summary>
        public static readonly CynenoDesignRectangle ListAddTaskBox = new CynenoDesignRectangle(16, 84, 328, 52);
        /// <summary>
        /// Its Y of 84 is the tab bar's Y of 56 plus this height of 28, and the tab bar's own Y
        /// equals its height.
        /// </summary>
        public static readonly CynenoDesignRectangle ListBottomSortIndicator = new CynenoDesignRectangle(0, 84, 360, 28);
        public static readonly CynenoDesignRectangle ListBottomTabbar = new CynenoDesignRectangle(0, 56, 360, 56);
        public static readonly CynenoDesignRectangle DreamAddTooltip = new CynenoDesignRectangle(120, 400, 230, 64);
        /// <summary>
        /// This is the same box as SelectAllButton; the date box starts at its right edge at 56 and
        /// ends at 304.
        /// </summary>
        public static readonly CynenoDesignRectangle TodayBackButton = new CynenoDesignRectangle(8, 24, 48, 48);
        public static readonly CynenoDesignRectangle ListTodayDateBox = new CynenoDesignRectangle(56, 24, 248, 48);
        // Starts where the date box ends; only Y and Width are used.
        public static readonly CynenoDesignRectangle TodayQuote = new CynenoDesignRectangle(0, 72, 360, 120);

        public static readonly CynenoDesignValue BottomGradientHeight = new CynenoDesignValue(96);
        public static readonly CynenoDesignValue EditLabelFontSize = new CynenoDesignValue(18);
        public static readonly CynenoDesignValue ExtraScrollBoxHeight = new CynenoDesignValue(40);
        public static readonly CynenoDesignValue InfoButtonPadding = new CynenoDesignValue(10);
        /// <summary>
        /// Dream, habit and edit-mode task lists start at 80, 8 below where the 24 + 48 header
        /// buttons end at 72.
        /// </summary>
        public static readonly CynenoDesignValue ListDreamY = new CynenoDesignValue(80);
        public static readonly CynenoDesignValue ListHabitY = new CynenoDesignValue(80);
        public static readonly CynenoDesignValue ListTaskY = new CynenoDesignValue(144);
        public static readonly CynenoDesignValue ListTaskEditY = new CynenoDesignValue(80);
        public static readonly CynenoDesignValue SelectAllButtonPadding = new CynenoDesignValue(12);
        public static readonly CynenoDesignValue TodayBackButtonPaddingBottom = new CynenoDesignValue(12);
        public static readonly CynenoDesignValue TodayBackButtonPaddingLeft = new CynenoDesignValue(12);
        public static readonly CynenoDesignValue TodayBackButtonPaddingRight = new CynenoDesignValue(12);
        public static readonly CynenoDesignValue TodayBackButtonPaddingTop = new CynenoDesignValue(12);
        public static readonly CynenoDesignValue TodayCollectionViewShadowTopHeight = new CynenoDesignValue(8);
        public static readonly CynenoDesignValue TodayQuoteOpacityHeightOffset = new CynenoDesignValue(60);
        public static readonly CynenoDesignValue TodayTypeSelectHeight = new CynenoDesignValue(48);
    }
}
