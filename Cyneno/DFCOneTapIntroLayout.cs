/*
 * Covers the 1-tap list with a dimmed layer holding a centred white card: a heading, an
 * instruction and a Next button. The button hides this whole layer, and nothing here shows it
 * again, so making it visible is up to the owner. The card has a fixed width and takes the height
 * its content needs. That height is measured at every layout pass, so long translated text still
 * fits.
 */
using System;
using Cyneno.Localization;
using Xamarin.Forms;

namespace Cyneno
{
    /// <summary>
    /// Overlay on the 1-tap list while no wizard dream exists: what a dream is, and a button
    /// that hides the overlay to show the goal sets.
    /// </summary>
    public class DFCOneTapIntroLayout : DFALayout
    {
        private readonly Frame _card;

        public DFCOneTapIntroLayout()
        {
            // The dimmed backdrop takes the taps meant for the list underneath.
            BackgroundColor = DFTheme.ColorPopupBackground;

            // The corner radius is half the button height, which rounds the ends into a pill; e.g.
            // a height of 48 gives a radius of 24.
            var nextButton = new Button
            {
                Text = LocalString.Intro_01_Next,
                TextColor = Color.White,
                BackgroundColor = DFTheme.ColorOneTapBackground,
                FontFamily = DFUtility.GetRubikFontFamilyMedium(),
                CornerRadius = (int)(CynenoDesignItemDetail.DetailCommonBoxHeight.Value * 0.5),
                HeightRequest = CynenoDesignItemDetail.DetailCommonBoxHeight.Value
            };
            // Hiding the layer also removes the backdrop, so taps reach the list again.
            nextButton.Clicked += (sender, e) => IsVisible = false;

            _card = new Frame
            {
                BackgroundColor = Color.White,
                HasShadow = false,
                CornerRadius = (float)CynenoDesignOverview.DetailOverviewHeaderCornerRadius.Value,
                Padding = CynenoDesignItemDetail.DreamSubItemMarginHorizontal.Value,
                Content = new StackLayout
                {
                    Spacing = CynenoDesignItemDetail.DreamSubItemMarginVerticalLarge.Value,
                    Children =
                    {
                        new Label
                        {
                            Text = LocalString.Intro_01_01,
                            TextColor = DFTheme.ColorIntroDarkText,
                            FontFamily = DFUtility.GetRubikFontFamilyMedium(),
                            FontSize = CynenoDesignItemDetail.DetailCommonEditTitleFontSize.Value
                        },
                        new Label
                        {
                            Text = LocalString.Add_dream_instruction,
                            TextColor = DFTheme.ColorIntroGrayText,
                            FontFamily = DFUtility.GetRubikFontFamily(),
                            FontSize = CynenoDesignStats.StatsTaskCompletedDescriptionLabelFontSize.Value
                        },
                        nextButton
                    }
                }
            };
            Children.Add(_card);
        }

        protected override void LayoutChildren(double x, double y, double width, double height)
        {
            var cardWidth = CynenoDesignItemDetail.DetailCommonBoxWidth.Value;
            // Measured at the fixed card width so wrapped text sets the height; the available
            // height only bounds it.
            var cardHeight = _card.Measure(cardWidth, height, MeasureFlags.IncludeMargins).Request.Height;
            // Centres the card: a 400 by 800 area with a 320 by 300 card places it at x + 40, y +
            // 250.
            _card.Layout(new Rectangle(x + (width - cardWidth) * 0.5, y + (height - cardHeight) * 0.5, cardWidth, cardHeight));
        }
    }
}
