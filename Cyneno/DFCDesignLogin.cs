/*
 * Fixed design metrics for the sign-in page. They give rectangles for the two messages, for each
 * sign-in button and its shadow, and for the terms button, along with font sizes, a button corner
 * radius and line heights.
 */
namespace Cyneno
{
    /// <summary>
    /// Sign-in page metrics; Y is counted from the vertical centre (negative above it).
    /// </summary>
    public static class DFCDesignLogin
    {
        public static readonly CynenoDesignRectangle Message01 = new CynenoDesignRectangle(32, -150, 296, 64);
        public static readonly CynenoDesignRectangle Message02 = new CynenoDesignRectangle(40, -80, 280, 44);
        /// <summary>
        /// Each shadow's four numbers differ from its button's by the same amounts (-8, +4, +16,
        /// +12) in both rows, so both buttons get a matching outline; move a shadow together with
        /// its button.
        /// </summary>
        public static readonly CynenoDesignRectangle SignInFacebookShadow = new CynenoDesignRectangle(32, -6, 296, 60);
        public static readonly CynenoDesignRectangle SignInFacebook = new CynenoDesignRectangle(40, -10, 280, 48);
        public static readonly CynenoDesignRectangle SignInGoogleShadow = new CynenoDesignRectangle(32, 56, 296, 60);
        public static readonly CynenoDesignRectangle SignInGoogle = new CynenoDesignRectangle(40, 52, 280, 48);
        public static readonly CynenoDesignRectangle TermsAndPolicyButton = new CynenoDesignRectangle(40, 130, 280, 44);

        public static readonly CynenoDesignValue Message01FontSize = new CynenoDesignValue(20);
        public static readonly CynenoDesignValue Message02FontSize = new CynenoDesignValue(14);
        /// <summary>
        /// 24 is half of 48, the last number of both sign-in button rectangles.
        /// </summary>
        public static readonly CynenoDesignValue SignInButtonFrameRadius = new CynenoDesignValue(24);
        public static readonly CynenoDesignValue TermsAndPolicyFontSize = new CynenoDesignValue(12);

        public const double Message01LineHeight = 1.2;
        public const double Message02LineHeight = 1.2;
        public const double TermsAndPolicyLineHeight = 1.3;
    }
}
