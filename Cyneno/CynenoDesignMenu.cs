/*
 * Fixed menu page metrics, held as CynenoDesignRectangle and CynenoDesignValue instances plus
 * plain doubles. The layout runs from a header with stats and profile, through the centered Today
 * button and the quote block, to three bottom buttons. The sums below show how the pieces align.
 */
namespace Cyneno
{
    /// <summary>
    /// Menu page metrics (360x640 canvas), all from the page's top-left corner.
    /// </summary>
    public static class CynenoDesignMenu
    {
        /// <summary>
        /// It is centered horizontally, since −70 + 500 / 2 = 180, half of 360. It spans Y −230 to
        /// 270, so most of it lies above the page.
        /// </summary>
        public static readonly CynenoDesignRectangle PurpleCircle = new CynenoDesignRectangle(-70, -230, 500, 500);
        public static readonly CynenoDesignRectangle Clouds = new CynenoDesignRectangle(0, 300, 360, 120);
        /// <summary>
        /// The button spans 268–348. The icon sits 10 in and 8 down, and the text starts at 278 +
        /// 16 + 4 = 298 and ends at 342.
        /// </summary>
        public static readonly CynenoDesignRectangle StatsButton = new CynenoDesignRectangle(268, 28, 80, 32);
        public static readonly CynenoDesignRectangle StatsIcon = new CynenoDesignRectangle(278, 36, 16, 16);
        public static readonly CynenoDesignRectangle TextStats = new CynenoDesignRectangle(298, 34, 44, 20);
        /// <summary>
        /// The 56 image is inset by 4 on each side of the 64 frame, and ProfileImageRadius of 28 is
        /// half of 56.
        /// </summary>
        public static readonly CynenoDesignRectangle Profile = new CynenoDesignRectangle(16, 72, 64, 64);
        public static readonly CynenoDesignRectangle ProfileImage = new CynenoDesignRectangle(20, 76, 56, 56);
        /// <summary>
        /// Greeting and name start at 92, which is 12 right of the frame's end at 80, and stack at
        /// Y 76–98 and then 98–130.
        /// </summary>
        public static readonly CynenoDesignRectangle TextGreeting = new CynenoDesignRectangle(92, 76, 220, 22);
        public static readonly CynenoDesignRectangle TextName = new CynenoDesignRectangle(92, 98, 220, 32);
        public static readonly CynenoDesignRectangle TextGoalReminder = new CynenoDesignRectangle(20, 144, 320, 40);
        /// <summary>
        /// Shadow, frame and status share the center (180, 252). Across, that is 120 + 60, 136 + 44
        /// and 168 + 12; down, it is 192 + 60, 208 + 44 and 240 + 12.
        /// </summary>
        public static readonly CynenoDesignRectangle TodayButtonShadow = new CynenoDesignRectangle(120, 192, 120, 120);
        public static readonly CynenoDesignRectangle TodayButtonFrame = new CynenoDesignRectangle(136, 208, 88, 88);
        public static readonly CynenoDesignRectangle TodayButtonStatus = new CynenoDesignRectangle(168, 240, 24, 24);
        /// <summary>
        /// Spans 288–344 with its center at Y 264, and a padding of 6 leaves 44 inside.
        /// </summary>
        public static readonly CynenoDesignRectangle OneTapWizardButton = new CynenoDesignRectangle(288, 236, 56, 56);
        /// <summary>
        /// Spans 172–352 and 316–368, starting below the wizard button's bottom at 292.
        /// </summary>
        public static readonly CynenoDesignRectangle OneTapWizardTooltip = new CynenoDesignRectangle(172, 316, 180, 52);
        // The tooltip's image and label, from the tooltip's own corner.
        public static readonly CynenoDesignRectangle OneTapWizardTooltipImage = new CynenoDesignRectangle(0, 0, 180, 52);
        /// <summary>
        /// The label starts 8 below the tooltip's top and ends 4 above its bottom, since 8 + 40 =
        /// 48 of 52.
        /// </summary>
        public static readonly CynenoDesignRectangle OneTapWizardTooltipLabel = new CynenoDesignRectangle(0, 8, 180, 40);
        /// <summary>
        /// The quote title spans Y 380–400, and the quote text spans 404–464 between the open mark
        /// at X 20 and the close mark at 324.
        /// </summary>
        public static readonly CynenoDesignRectangle TextQuoteTitle = new CynenoDesignRectangle(20, 380, 320, 20);
        public static readonly CynenoDesignRectangle QuoteOpen = new CynenoDesignRectangle(20, 404, 16, 12);
        public static readonly CynenoDesignRectangle TextQuote = new CynenoDesignRectangle(44, 404, 272, 60);
        /// <summary>
        /// The close mark ends at 452 + 12 = 464, level with the quote text's bottom, and the
        /// author follows at 466–484.
        /// </summary>
        public static readonly CynenoDesignRectangle QuoteClose = new CynenoDesignRectangle(324, 452, 16, 12);
        public static readonly CynenoDesignRectangle TextQuoteAuthor = new CynenoDesignRectangle(20, 466, 320, 18);
        /// <summary>
        /// Each shadow is 4 left of its button, 8 wider, and 8 lower: 8–120 under 12–116, and Y
        /// 504–628 under 496–620.
        /// </summary>
        public static readonly CynenoDesignRectangle DreamButtonShadow = new CynenoDesignRectangle(8, 504, 112, 124);
        /// <summary>
        /// The buttons are 104 wide with 12 between them (12–116, 128–232, 244–348), and their
        /// bottom at 620 is 20 above the 640 edge.
        /// </summary>
        public static readonly CynenoDesignRectangle DreamButton = new CynenoDesignRectangle(12, 496, 104, 124);
        public static readonly CynenoDesignRectangle HabitButtonShadow = new CynenoDesignRectangle(124, 504, 112, 124);
        public static readonly CynenoDesignRectangle HabitButton = new CynenoDesignRectangle(128, 496, 104, 124);
        public static readonly CynenoDesignRectangle TaskButtonShadow = new CynenoDesignRectangle(240, 504, 112, 124);
        public static readonly CynenoDesignRectangle TaskButton = new CynenoDesignRectangle(244, 496, 104, 124);

        public static readonly CynenoDesignValue OneTapWizardButtonPadding = new CynenoDesignValue(6);
        public static readonly CynenoDesignValue OneTapWizardTooltipLabelFontSize = new CynenoDesignValue(11);
        public static readonly CynenoDesignValue OneTapWizardTooltipLabelPaddingHorizontal = new CynenoDesignValue(10);
        public static readonly CynenoDesignValue ProfileImageRadius = new CynenoDesignValue(28);
        public static readonly CynenoDesignValue StatsButtonPadding = new CynenoDesignValue(0);
        public static readonly CynenoDesignValue TextGoalReminderFontSize = new CynenoDesignValue(14);
        public static readonly CynenoDesignValue TextGreetingFontSize = new CynenoDesignValue(15);
        public static readonly CynenoDesignValue TextNameFontSize = new CynenoDesignValue(24);
        public static readonly CynenoDesignValue TextQuoteAuthorFontSize = new CynenoDesignValue(12);
        public static readonly CynenoDesignValue TextQuoteFontSize = new CynenoDesignValue(15);
        public static readonly CynenoDesignValue TextQuoteTitleFontSize = new CynenoDesignValue(13);
        public static readonly CynenoDesignValue TextStatsFontSize = new CynenoDesignValue(12);

        public const double OneTapWizardTooltipLabelLetterSpacing = 0;
        public const double OneTapWizardTooltipLabelLineHeight = 1.1;
        public const double StatsTextLetterSpacing = 1;
        public const double TextGoalReminderLineHeight = 1.2;
    }
}
