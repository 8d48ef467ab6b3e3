/*
 * Draws a horizontal progress bar: a rounded background box with a clipped gradient image on top,
 * whose width follows the bindable Progress value. Progress is bound to the binding context, and
 * each change runs DFAUpdate, which refreshes the label text and invalidates layout so
 * LayoutChildren resizes the fill.
 */
using System;
using Xamarin.Forms;

namespace Cyneno
{
    public class DFCItemProgressLayout : DFALayout
    {
        readonly Label _progressLabel;
        readonly BoxView _progressBackground;
        readonly Frame _progressImageFrame;
        readonly Image _progressImage;

        public double Progress => (double)GetValue(ProgressProperty);

        public static readonly BindableProperty ProgressProperty =
            BindableProperty.Create("Progress", typeof(double), typeof(DFCItemProgressLayout), null, BindingMode.OneWay, null, DFCProgressPropertyChanged);

        /// <summary>
        /// Property-changed callback that ignores bindables of other types and otherwise refreshes
        /// the layout through DFAUpdate.
        /// </summary>
        static void DFCProgressPropertyChanged(BindableObject bindable, object oldvalue, object newvalue)
        {
            DFCItemProgressLayout progressLayout = bindable as DFCItemProgressLayout;
            if (progressLayout != null)
            {
                progressLayout.DFAUpdate();
            }
        }

        public DFCItemProgressLayout()
        {
            this.BackgroundColor = Color.Transparent;

            _progressBackground = new BoxView();
            _progressBackground.BackgroundColor = DFTheme.ColorItemProgressBackground;
            // Using half the bar height as the radius gives fully rounded ends.
            _progressBackground.CornerRadius = CynenoDesignItem.DreamProgressHeightRequest.Value * 0.5;

            this.Children.Add(_progressBackground);

            _progressImage = new Image
            {
                Source = "dreamprogressgreengradient",
                Aspect = Aspect.Fill
            };

            // The frame clips the stretched image so the fill keeps the same rounded ends as the
            // background.
            _progressImageFrame = new Frame
            {
                CornerRadius = (float)(CynenoDesignItem.DreamProgressHeightRequest.Value * 0.5),
                HasShadow = false,
                Content = _progressImage,
                Padding = 0,
                IsClippedToBounds = true
            };

            // Added after the background so the fill draws on top of it.
            this.Children.Add(_progressImageFrame);

            _progressLabel = new Label()
            {
           
            };

            this.Children.Add(_progressLabel);

            // Takes its value from a Progress member of whatever BindingContext this layout
            // receives.
            this.SetBinding(DFCItemProgressLayout.ProgressProperty, "Progress", BindingMode.Default, null, null);
        }

        public override void DFAUpdate()
        {
            _progressLabel.Text = string.Format("{0}", this.Progress);
            this.InvalidateLayout();
        }

        protected override void LayoutChildren(double x, double y, double width, double height)
        {
            _progressBackground.Layout(new Rectangle(x, y, width, height));
            // Progress acts as a fraction of the width: at width 200 and Progress 0.25 the fill is
            // 50 wide.
            _progressImageFrame.Layout(new Rectangle(x, y, width * Progress, height));
        }
    }
}
