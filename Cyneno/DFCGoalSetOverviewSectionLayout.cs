/*
 * Base for the goal-set overview cards. A derived class hands in a title and a content view, and
 * these are stacked inside a white, rounded, shadowless Frame that is the layout's only child.
 * Measuring and layout are passed straight to that frame, so a section asks for exactly the size
 * the card needs and fills whatever rectangle it is given.
 */
using Xamarin.Forms;

namespace Cyneno
{
    /// <summary>
    /// A section of the goal-set overview: a white card with a title over its content, as tall as
    /// the card needs.
    /// </summary>
    public abstract class DFCGoalSetOverviewSectionLayout : DFALayout
    {
        private readonly Frame _card;

        protected DFCGoalSetOverviewSectionLayout(string title, View content)
        {
            _card = new Frame
            {
                BackgroundColor = Color.White,
                HasShadow = false,
                CornerRadius = (float)CynenoDesignOverview.DetailOverviewHeaderCornerRadius.Value,
                Padding = CynenoDesignOverview.DetailOverviewMarginHorizontal.Value,
                Content = new StackLayout
                {
                    Children =
                    {
                        new Label
                        {
                            Text = title,
                            TextColor = DFTheme.ColorItemLightGrayText,
                            FontFamily = DFUtility.GetRubikFontFamilyMedium(),
                            FontSize = CynenoDesignOneTap.CategoryLabelFontSize.Value
                        },
                        content
                    }
                }
            };
            // The card is the only child. Adding it puts it in the visual tree, so the content
            // view inherits the section's binding context.
            Children.Add(_card);
        }

        /// <summary>
        /// The size request is the card's own measurement under the same constraints, so the
        /// section's height grows with its content.
        /// </summary>
        protected override SizeRequest OnMeasure(double widthConstraint, double heightConstraint)
            => _card.Measure(widthConstraint, heightConstraint);

        protected override void LayoutChildren(double x, double y, double width, double height)
            => _card.Layout(new Rectangle(x, y, width, height));
    }
}
