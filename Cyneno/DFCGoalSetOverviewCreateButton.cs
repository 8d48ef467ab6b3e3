/*
 * Builds a pill-shaped button from layered children and plays a short progress animation when it
 * is tapped. A tap first checks two 1-Tap wizard limits through the item history manager. If
 * either limit is reached, it shows a dialog and stops. Otherwise it raises Tapped and plays the
 * progress sequence: the label shows the creating text while a bar sweeps in, then the done text.
 * After a pause it restores the idle view and raises AnimationEnded. The isAnimating flag is
 * shared between OnTap and AnimateProgress so that taps during the sequence are ignored.
 */
using System;
using System.Threading.Tasks;
using Cyneno.ThemePurple;
using Xamarin.Forms;

namespace Cyneno
{
    public class DFCGoalSetOverviewCreateButton: DFALayout
    {
        readonly Image _shadow;
        readonly Image _backgroundImage;
        readonly Frame _backgroundImageFrame;
        readonly Image _oneTapIcon;
        readonly Frame _oneTapIconFrame;
        readonly DFCAutoSizeLabel _oneTapLabel;
        readonly DFCAutoSizeLabel _processingLabel;

        /// <summary>
        /// These two progress layers start hidden and are shown only while AnimateProgress runs.
        /// </summary>
        readonly Image _progressBackgroundImage;
        readonly Frame _progressBackgroundImageFrame;
        readonly Image _progressImage;
        readonly Frame _progressImageFrame;

        /// <summary>
        /// Stays true for the whole sequence, including the final 500 ms pause, so OnTap drops
        /// every tap until AnimationEnded has fired.
        /// </summary>
        bool isAnimating;

        public event EventHandler Tapped;
        public event EventHandler AnimationEnded;

        public DFCGoalSetOverviewCreateButton()
        {
            _shadow = new Image() { Source = "onetapaddbuttonshadow", Aspect = Aspect.AspectFit };
            Children.Add(_shadow);

            _backgroundImage = new Image() { Source = "onetapaddbuttongradient", Aspect = Aspect.AspectFit };
            // A corner radius of half the button height gives a pill shape, and IsClippedToBounds
            // makes the image inside follow those rounded corners.
            _backgroundImageFrame = new Frame()
            {
                BackgroundColor = Color.Transparent,
                IsClippedToBounds = true,
                Padding = 0,
                HasShadow = false,
                CornerRadius = (float)CynenoDesignOverview.OneTapAddButton.Height / 2,
                Content = _backgroundImage
            };
            Children.Add(_backgroundImageFrame);

            _progressBackgroundImage = new Image() { Source = "onetapaddbuttonprogressbackground", Aspect = Aspect.AspectFit };
            _progressBackgroundImageFrame = new Frame()
            {
                BackgroundColor = Color.Transparent,
                IsClippedToBounds = true,
                Padding = 0,
                HasShadow = false,
                IsVisible = false,
                CornerRadius = (float)CynenoDesignOverview.OneTapAddButton.Height / 2,
                Content = _progressBackgroundImage
            };
            Children.Add(_progressBackgroundImageFrame);

            _progressImage = new Image() { Source = "onetapaddbuttonprogress", Aspect = Aspect.AspectFit };
            // Clipping is what makes this look like a filling bar: the image inside is pushed one
            // button width to the left, so none of it shows until it slides back into the frame.
            _progressImageFrame = new Frame()
            {
                BackgroundColor = Color.Transparent,
                IsClippedToBounds = true,
                Padding = 0,
                HasShadow = false,
                IsVisible = false,
                CornerRadius = (float)CynenoDesignOverview.OneTapAddButton.Height / 2,
                Content = _progressImage
            };
            Children.Add(_progressImageFrame);

            _oneTapIcon = new Image() { Source = "icononetapcreate", Aspect = Aspect.AspectFit };
            // Uses an ARGB hex colour, a faint translucent white disc behind the icon.
            _oneTapIconFrame = new Frame()
            {
                BackgroundColor = Color.FromHex("1affffff"),
                IsClippedToBounds = true,
                Padding = CynenoDesignOverview.OneTapAddIconPadding.Value,
                HasShadow = false,
                CornerRadius = (float)CynenoDesignOverview.OneTapAddIcon.Height / 2,
                Content = _oneTapIcon
            };
            Children.Add(_oneTapIconFrame);

            _oneTapLabel = new DFCAutoSizeLabel(CynenoDesignOverview.OneTapAddLabel.Width, CynenoDesignOverview.OneTapAddLabel.Height, CynenoDesignOverview.OneTapAddButtonFontSize.Value, CynenoDesignOverview.OneTapAddButtonFontSize.Value * 0.3, 1)
            {
                Text = PurpleWizardString.Add_to_my_plan_text,
                FontFamily = DFUtility.GetRubikFontFamilyMedium(),
                HorizontalTextAlignment = TextAlignment.Center,
                TextColor = Color.White
            };
            Children.Add(_oneTapLabel);

            // Spans the whole button rather than the smaller label box, and stays hidden until the
            // animation swaps it in for the idle label.
            _processingLabel = new DFCAutoSizeLabel(CynenoDesignOverview.OneTapAddButton.Width, CynenoDesignOverview.OneTapAddButton.Height, CynenoDesignOverview.OneTapAddButtonFontSize.Value, CynenoDesignOverview.OneTapAddButtonFontSize.Value * 0.3, 1)
            {
                Text = PurpleWizardString.Creating_text,
                FontFamily = DFUtility.GetRubikFontFamilyMedium(),
                HorizontalTextAlignment = TextAlignment.Center,
                TextColor = Color.White,
                IsVisible = false
            };
            Children.Add(_processingLabel);

            var tapGestureRecognizer = new TapGestureRecognizer();
            tapGestureRecognizer.Tapped += OnTap;
            GestureRecognizers.Add(tapGestureRecognizer);
        }

        /// <summary>
        /// Runs the current-slot check first and the total-count check second. The event and
        /// animation start only when both checks pass.
        /// </summary>
        async private void OnTap(object sender, EventArgs e)
        {
            if (isAnimating)
            {
                return;
            }
            else
            {
                //check if the user has enough slots for 1-tap planning wizard
                if (DFAItemHistoryManager.Instance.NumOneTapDreamToDo() >= DFConstants.MaximumCurrentWizardCount)
                {
                    CynenoPurpleMainLayout.Instance.DisplaySimpleDialog(String.Format("Oops, the number of slots for the 1-Tap Planning Wizard has reached its limit. You can only use up to {0} slots excluding achieved dreams.", DFConstants.MaximumCurrentWizardCount));
                    return;
                }

                if (DFAItemHistoryManager.Instance.NumOneTapDreamTotal() >= DFConstants.MaximumTotalWizardCount)
                {
                    CynenoPurpleMainLayout.Instance.DisplaySimpleDialog(String.Format("Oops, the number of dreams created by the 1-Tap Planning Wizard has reached its limit. You can only create up to {0} total dreams by using the 1-Tap Planning Wizard.", DFConstants.MaximumTotalWizardCount));
                    return;
                }
                
                // Subscribers are notified before the animation starts, and the animation does not
                // wait on them. It always lasts 1500 ms plus 500 ms, however long their work
                // takes.
                Tapped?.Invoke(this, e);
                await AnimateProgress();
            }
        }

        async Task AnimateProgress()
        {
            isAnimating = true;
            _progressBackgroundImageFrame.IsVisible = true;
            _progressImageFrame.IsVisible = true;
            _oneTapIconFrame.IsVisible = false;
            _oneTapLabel.IsVisible = false;
            _processingLabel.IsVisible = true;
            _processingLabel.Text = PurpleWizardString.Creating_text;

            uint animationLength = 1500;
            // The shift is relative (-=), but the previous run always ended at 0. For a width of
            // 300, the content starts at -300, fully clipped out, and TranslateTo slides it to 0
            // over 1500 ms.
            _progressImageFrame.Content.TranslationX -= CynenoDesignOverview.OneTapAddButton.Width;
            await _progressImageFrame.Content.TranslateTo(0, 0, animationLength);
            _processingLabel.Text = PurpleWizardString.Done_text;

            // Keeps the done text on screen for half a second before the idle view returns.
            await Task.Delay(500);

            _progressBackgroundImageFrame.IsVisible = false;
            _progressImageFrame.IsVisible = false;
            _oneTapIconFrame.IsVisible = true;
            _oneTapLabel.IsVisible = true;
            _processingLabel.IsVisible = false;

            // Raised before the flag is cleared, so a tap fired from within an AnimationEnded
            // handler is still ignored.
            AnimationEnded?.Invoke(this, EventArgs.Empty);
            isAnimating = false;
        }

        /// <summary>
        /// Drawing order comes from the order children were added in the constructor, not from the
        /// order of these Layout calls. The progress frame, laid out last, still sits beneath the
        /// icon and labels.
        /// </summary>
        protected override void LayoutChildren(double x, double y, double width, double height)
        {
            // The shadow, icon and idle label are placed by their design rectangles offset by x
            // and y. The remaining layers fill the full bounds given to this layout.
            _shadow.Layout(CynenoDesignOverview.OneTapAddButtonShadow.RectangleInLayout(x, y));
            _backgroundImageFrame.Layout(new Rectangle(x, y, width, height));
            _progressBackgroundImageFrame.Layout(new Rectangle(x, y, width, height));
            _oneTapIconFrame.Layout(CynenoDesignOverview.OneTapAddIcon.RectangleInLayout(x, y));
            _oneTapLabel.Layout(CynenoDesignOverview.OneTapAddLabel.RectangleInLayout(x, y));
            _processingLabel.Layout(new Rectangle(x, y, width, height));
            _progressImageFrame.Layout(new Rectangle(x, y, width, height));
        }
    }
}
