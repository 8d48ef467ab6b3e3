/*
 * Fixed detail page metrics, held as CynenoDesignRectangle values built from X, Y, width and
 * height, as CynenoDesignValue sizes, and as two plain doubles. The boxes share a left inset of 24
 * and a width of 312, so 24 + 312 = 336 leaves 24 free on the right of the 360 width.
 */
namespace Cyneno
{
    /// <summary>
    /// Add and edit page metrics; FromBottom rectangles count Y up from the bottom edge.
    /// </summary>
    public static class CynenoDesignItemDetail
    {
        /// <summary>
        /// A 48 square; the four paddings of 12 below leave 48 − 24 = 24 for the icon.
        /// </summary>
        public static readonly CynenoDesignRectangle BackButton = new CynenoDesignRectangle(8, 24, 48, 48);
        /// <summary>
        /// BottomAction and DetailAddAction are identical, and each has a Y equal to its height of
        /// 64.
        /// </summary>
        public static readonly CynenoDesignRectangle BottomAction = new CynenoDesignRectangle(0, 64, 360, 64);
        public static readonly CynenoDesignRectangle DetailAddAction = new CynenoDesignRectangle(0, 64, 360, 64);
        /// <summary>
        /// The title box ends at 80 + 56 = 136, and the dream due box starts 8 below it at 144.
        /// </summary>
        public static readonly CynenoDesignRectangle DetailAddCommonTitleBox = new CynenoDesignRectangle(24, 80, 312, 56);
        public static readonly CynenoDesignRectangle DetailAddDreamDueBox = new CynenoDesignRectangle(24, 144, 312, 56);
        /// <summary>
        /// Dream suggestions start at 212, which is 12 below the due box's end at 200, and use the
        /// full 360 width.
        /// </summary>
        public static readonly CynenoDesignRectangle DetailDreamSuggestionsBox = new CynenoDesignRectangle(0, 212, 360, 48);
        /// <summary>
        /// Both bottom gradients are 360 by 112, with a Y equal to their height.
        /// </summary>
        public static readonly CynenoDesignRectangle DetailAddDreamBottomGradient = new CynenoDesignRectangle(0, 112, 360, 112);
        /// <summary>
        /// The habit boxes stack from 144 to 200 and from 208 to 264 with 8 between them, and habit
        /// suggestions start 12 lower at 276.
        /// </summary>
        public static readonly CynenoDesignRectangle DetailHabitRepeatDaysBox = new CynenoDesignRectangle(24, 144, 312, 56);
        public static readonly CynenoDesignRectangle DetailHabitRelatedDreamBox = new CynenoDesignRectangle(24, 208, 312, 56);
        public static readonly CynenoDesignRectangle DetailHabitSuggestionsBox = new CynenoDesignRectangle(0, 276, 360, 48);
        public static readonly CynenoDesignRectangle DetailAddHabitBottomGradient = new CynenoDesignRectangle(0, 112, 360, 112);
        // Only X, Y and Width are used; the height follows the text.
        public static readonly CynenoDesignRectangle DetailCommonEditTitle = new CynenoDesignRectangle(24, 80, 312, 120);
        /// <summary>
        /// 304 + 56 = 360, so the image touches the top and right edges.
        /// </summary>
        public static readonly CynenoDesignRectangle DetailDreamWizardCornerImage = new CynenoDesignRectangle(304, 0, 56, 56);
        /// <summary>
        /// Its width of 312 matches DetailCommonBoxWidth.
        /// </summary>
        public static readonly CynenoDesignRectangle DreamProgress = new CynenoDesignRectangle(0, 0, 312, 18);

        public static readonly CynenoDesignValue BackButtonPaddingBottom = new CynenoDesignValue(12);
        public static readonly CynenoDesignValue BackButtonPaddingLeft = new CynenoDesignValue(12);
        public static readonly CynenoDesignValue BackButtonPaddingRight = new CynenoDesignValue(12);
        public static readonly CynenoDesignValue BackButtonPaddingTop = new CynenoDesignValue(12);
        /// <summary>
        /// These equal the height and width of the boxes above, 56 and 312.
        /// </summary>
        public static readonly CynenoDesignValue DetailCommonBoxHeight = new CynenoDesignValue(56);
        public static readonly CynenoDesignValue DetailCommonBoxWidth = new CynenoDesignValue(312);
        public static readonly CynenoDesignValue DetailCommonEditTitleFontSize = new CynenoDesignValue(22);
        public static readonly CynenoDesignValue DreamProgressFontSize = new CynenoDesignValue(11);
        public static readonly CynenoDesignValue DreamProgressLabelPaddingRight = new CynenoDesignValue(8);
        public static readonly CynenoDesignValue DreamSubItemMarginHorizontal = new CynenoDesignValue(24);
        public static readonly CynenoDesignValue DreamSubItemMarginScrollVerticalTop = new CynenoDesignValue(16);
        public static readonly CynenoDesignValue DreamSubItemMarginVerticalLarge = new CynenoDesignValue(16);
        public static readonly CynenoDesignValue DreamSubItemMarginVerticalSmall = new CynenoDesignValue(8);

        public const double DetailCommonEditTitleTextLineHeight = 1.2;
        public const double DreamProgressLetterSpacing = 0.5;
    }
}
