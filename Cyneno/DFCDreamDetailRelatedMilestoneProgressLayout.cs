/*
 * Draws a dream's milestone progress as a rounded bar with a "completed / total" label laid over
 * it. The fill fraction comes from the bound Progress value. The label text comes from the
 * milestone counts that DFAItemModelManager returns for the view model's Id. A change to Progress,
 * or a call to OnAppearing, runs DFAUpdate. DFAUpdate rewrites the label and invalidates layout so
 * that LayoutChildren sizes the fill again.
 */
using System;
using Xamarin.Forms;

namespace Cyneno
{
	public class DFCDreamDetailRelatedMilestoneProgressLayout : DFALayout
	{

		/// <summary>
		/// Every change passes through DFCProgressPropertyChanged, so the label counts are
		/// recomputed whenever the bar value changes.
		/// </summary>
		public static readonly BindableProperty ProgressProperty = BindableProperty.Create("Progress", typeof(double), typeof(DFCDreamDetailRelatedMilestoneProgressLayout), null, propertyChanged: DFCProgressPropertyChanged);

		public double Progress
		{
			get { return (double)GetValue(ProgressProperty); }
			set { SetValue(ProgressProperty, value); }
		}

		private static void DFCProgressPropertyChanged(BindableObject bindable, object oldvalue, object newvalue)
		{
			var layout = (bindable as DFCDreamDetailRelatedMilestoneProgressLayout);
			if (layout != null)
			{
				layout.DFAUpdate();
			}
		}

		readonly DFCAutoSizeLabel _progressLabel;
		readonly BoxView _background;
		readonly BoxView _progress;

		public DFCDreamDetailRelatedMilestoneProgressLayout()
		{
			this.BackgroundColor = Color.Transparent;

			// Children are added as background, then fill, then label, so each later child draws
			// on top of the earlier ones.
			_background = new BoxView()
			{
				BackgroundColor = DFTheme.ColorDreamDetailProgressBackground,
				CornerRadius = CynenoDesignItemDetail.DreamProgress.Height * 0.5,
			};
			Children.Add(_background);

			_progress = new BoxView()
			{
				BackgroundColor = DFTheme.ColorDreamDetailMilestoneProgress,
				CornerRadius = CynenoDesignItemDetail.DreamProgress.Height * 0.5,
			};
			Children.Add(_progress);

			_progressLabel = new DFCAutoSizeLabel(
				CynenoDesignItemDetail.DreamProgress.Width,
				CynenoDesignItemDetail.DreamProgress.Height,
				CynenoDesignItemDetail.DreamProgressFontSize.Value,
				CynenoDesignItemDetail.DreamProgressFontSize.Value,
				1
			)
			{
				BackgroundColor = Color.Transparent,
				TextColor = DFTheme.ColorDreamDetailProgressText,
				FontFamily = DFUtility.GetRubikFontFamilyLight(),
				HorizontalTextAlignment = TextAlignment.End,
				Text = "0 / 0",
				CharacterSpacing = CynenoDesignItemDetail.DreamProgressLetterSpacing,
				Padding = new Thickness(
					0,
					0,
					CynenoDesignItemDetail.DreamProgressLabelPaddingRight.Value,
					0
				)
			};
			Children.Add(_progressLabel);

			// The binding takes the BindingContext's "Progress" member, so the view model supplies
			// the fill fraction.
			this.SetBinding(ProgressProperty, new Binding("Progress"));
		}

		public override void OnAppearing()
		{
			this.DFAUpdate();
		}

		public override void DFAUpdate()
		{
			var viewModel = this.BindingContext as DFAItemViewModel;
			if (viewModel == null)
			{
				return;
			}
			// Items that are not dreams keep whatever label text they already had.
			if (viewModel.Type != "dream")
			{
				return;
			}
			var milestoneCount = DFAItemModelManager.Instance.GetCount("milestone", viewModel.Id);
			// With zero milestones the completed count is never queried, and the label shows "0 /
			// 0".
			if (milestoneCount == 0)
			{
				_progressLabel.Text = "0 / 0";
				this.InvalidateLayout();
				return;
			}
			var completedCount = DFAItemModelManager.Instance.GetCompletedCount("milestone", viewModel.Id);
			_progressLabel.Text = $"{completedCount} / {milestoneCount}";
			this.InvalidateLayout();
		}

		protected override void LayoutChildren(double x, double y, double width, double height)
		{
			_background.Layout(new Rectangle(x, y, width, height));
			// Progress is used as a fraction of the width and is not clamped here. For example,
			// Progress 0.25 on a layout 200 wide gives a fill 50 wide.
			_progress.Layout(new Rectangle(x, y, width * this.Progress, height));
			// The label covers the whole rectangle, and end alignment with right padding places
			// the text near the right edge.
			_progressLabel.Layout(new Rectangle(x, y, width, height));
		}
	}
}
