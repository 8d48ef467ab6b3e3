/*
 * Shows a full-size translucent overlay with a centred white card holding a title, a description
 * and a Done button. The description is bound to Description on whatever BindingContext the
 * overlay inherits. A click on the button is passed on as ButtonTapped, with the overlay as
 * sender. LayoutChildren measures the card at a fixed width and centres it.
 */
using System;
using Cyneno.Localization;
using Cyneno.ThemePurple;
using Xamarin.Forms;

namespace Cyneno
{
    /// <summary>
    /// Overlay shown once a goal set has been added to the plan; its button raises ButtonTapped,
    /// which takes the user back to the menu.
    /// </summary>
    public class DFCWizardCreatedLayout : DFALayout
    {
        private readonly Frame _card;

        public event EventHandler ButtonTapped;

        public DFCWizardCreatedLayout()
        {
            // The dimmed backdrop keeps the overview underneath from being tapped.
            BackgroundColor = DFTheme.ColorPopupBackground;

            var descriptionLabel = new Label
            {
                TextColor = DFTheme.ColorListDarkText,
                FontFamily = DFUtility.GetRubikFontFamily(),
                FontSize = CynenoDesignStats.StatsTaskCompletedGroupHeaderDateLabelFontSize.Value,
                HorizontalTextAlignment = TextAlignment.Center
            };
            // The overlay sits in the overview and shares its goal set.
            descriptionLabel.SetBinding(Label.TextProperty, "Description");

            var button = new Button
            {
                Text = LocalString.Done_text,
                TextColor = Color.White,
                BackgroundColor = DFTheme.ColorOneTapBackground,
                FontFamily = DFUtility.GetRubikFontFamilyMedium(),
                CornerRadius = (int)(CynenoDesignItemDetail.DetailCommonBoxHeight.Value * 0.5),
                HeightRequest = CynenoDesignItemDetail.DetailCommonBoxHeight.Value
            };
            // Listeners see the overlay, not the button, as the sender.
            button.Clicked += (sender, e) => ButtonTapped?.Invoke(this, EventArgs.Empty);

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
                            // The card title comes from PurpleWizardString, while the button text
                            // comes from LocalString.
                            Text = PurpleWizardString.Done_text,
                            TextColor = DFTheme.ColorOneTapBackground,
                            FontFamily = DFUtility.GetRubikFontFamilyMedium(),
                            FontSize = CynenoDesignItemDetail.DetailCommonEditTitleFontSize.Value,
                            HorizontalTextAlignment = TextAlignment.Center
                        },
                        descriptionLabel,
                        button
                    }
                }
            };
            Children.Add(_card);
        }

        protected override void LayoutChildren(double x, double y, double width, double height)
        {
            var cardWidth = CynenoDesignItemDetail.DetailCommonBoxWidth.Value;
            // The height follows the content at the fixed width, so a description that wraps onto
            // more lines makes the card taller.
            var cardHeight = _card.Measure(cardWidth, height, MeasureFlags.IncludeMargins).Request.Height;
            // Example: with width 360, a 300-wide card starts at x + 30; a card wider than the
            // overlay gets a negative offset and overhangs both sides equally.
            _card.Layout(new Rectangle(x + (width - cardWidth) * 0.5, y + (height - cardHeight) * 0.5, cardWidth, cardHeight));
        }
    }
}
