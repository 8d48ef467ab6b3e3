/*
 * Builds one shared stats screen: four stats sections sit in a scroll view beneath a gradient
 * header that carries a greeting label, and the label fades out as the content scrolls. The
 * constructor builds all children and subscribes OnScrolled to the scroll view. Each OnAppearing
 * logs an analytics event, returns the scroll view to the top, resets the pivot dates in
 * DFCStatsUtility, picks a new greeting and then forwards OnAppearing to every section.
 * LayoutChildren places each child from fixed CynenoDesignStats values.
 */
using System;
using System.Linq;
using Xamarin.Forms;
using Cyneno.Modules.Auth;
using Cyneno.ThemePurple;
namespace Cyneno
{
	public class DFCStatsLayout : DFCNavigationLayout
	{
		private static DFCStatsLayout _instance;
		/// <summary>
		/// Created lazily on first access, and the constructor is private, so callers reach the
		/// screen only through this property.
		/// </summary>
		public static DFCStatsLayout Instance
		{
			get
			{
				if (_instance == null)
				{
					_instance = new DFCStatsLayout();
				}
				return _instance;
			}
		}

		private readonly DFCAutoSizeLabel _headerLabel;
		private readonly BoxView _backgroundAreaBoxView;
		private readonly DFCScrollView _contentsScrollView;
		private readonly DFCStackLayout _contentStackLayout;
		private readonly DFCStatsHabitProgressLayout _habitProgressLayout;
		private readonly DFCStatsHabitRateLayout _habitRateLayout;
		private readonly DFCStatsTasksCompletedLayout _tasksCompletedLayout;
		private readonly DFCStatsDreamComparisonLayout _dreamComparisonLayout;
		private readonly DFCStatsTopScrollButton _topScrollButton;

		private DFCStatsLayout()
		{
			SetTitle(PurpleStatString.Progress_text);
			SetTitleFontSize(CynenoDesignStats.ProgressTitleFontSize.Value);
			SetTitleFontFamily(DFUtility.GetRubikFontFamily());

			BackgroundImage.Source = "statsbackgroundgradient";
			BackgroundColor = Color.Transparent;

			// Opaque area behind the scroll view. It starts StatsScrollStartY + StatsMarginTop
			// below the top, which leaves the gradient visible above it.
			_backgroundAreaBoxView = new BoxView
			{
				BackgroundColor = DFTheme.ColorStatsContentBackground,
			};
			Children.Add(_backgroundAreaBoxView);

			_contentStackLayout = new DFCStackLayout();
			_habitProgressLayout = new DFCStatsHabitProgressLayout()
			{
				Margin = new Thickness(0, CynenoDesignStats.StatsMarginTop.Value, 0, 0),
			};
			_contentStackLayout.Children.Add(_habitProgressLayout);
			// Spacers between sections use the content background color, so the gaps match the
			// background area instead of showing the gradient.
			_contentStackLayout.Children.Add(new BoxView()
			{
				BackgroundColor = DFTheme.ColorStatsContentBackground,
				HeightRequest = CynenoDesignStats.StatsMarginVertical.Value
			});
			_habitRateLayout = new DFCStatsHabitRateLayout();
			_contentStackLayout.Children.Add(_habitRateLayout);
			_contentStackLayout.Children.Add(new BoxView()
			{
				BackgroundColor = DFTheme.ColorStatsContentBackground,
				HeightRequest = CynenoDesignStats.StatsMarginVertical.Value
			});
			_tasksCompletedLayout = new DFCStatsTasksCompletedLayout();
			_contentStackLayout.Children.Add(_tasksCompletedLayout);
			_contentStackLayout.Children.Add(new BoxView()
			{
				BackgroundColor = DFTheme.ColorStatsContentBackground,
				HeightRequest = CynenoDesignStats.StatsMarginVertical.Value
			});
			_dreamComparisonLayout = new DFCStatsDreamComparisonLayout();
			_contentStackLayout.Children.Add(_dreamComparisonLayout);
			_contentStackLayout.Children.Add(new BoxView()
			{
				BackgroundColor = DFTheme.ColorStatsContentBackground,
				HeightRequest = CynenoDesignStats.StatsMarginBottom.Value,
			});

			_contentsScrollView = new DFCScrollView
			{
				BackgroundColor = Color.Transparent,
				IsOverScrollEnabledOnAndroid = false,
				Content = _contentStackLayout,
			};
			// Header label opacity follows the scroll offset through OnScrolled.
			_contentsScrollView.Scrolled += OnScrolled;
			Children.Add(_contentsScrollView);

			_topScrollButton = new DFCStatsTopScrollButton(_contentsScrollView, true);
			Children.Add(_topScrollButton);

			// The label is added after the scroll view, so it draws on top of it. InputTransparent
			// lets touches on the label pass through to the views beneath.
			_headerLabel = new DFCAutoSizeLabel(CynenoDesignStats.StatsHeaderLabel.Width, CynenoDesignStats.StatsHeaderLabel.Height,
				CynenoDesignStats.StatsHeaderLabelFontSize.Value, CynenoDesignStats.StatsHeaderLabelFontSize.Value * 0.3, 2)
			{
				TextColor = Color.White,
				HorizontalTextAlignment = TextAlignment.Start,
				FontFamily = DFUtility.GetRubikFontFamilyMedium(),
				InputTransparent = true,
				LineBreakMode = LineBreakMode.WordWrap,
				LineHeight = CynenoDesignStats.StatsHeaderLabelLineHeight,
			};
			Children.Add(_headerLabel);
		}

		/// <summary>
		/// Forwards to the tasks-completed section, so item views can register through the shared
		/// instance without holding that section.
		/// </summary>
		public void RegisterTaskItemView(DFCStatsTaskWeekSummeryItemLayout itemLayout)
		{
			_tasksCompletedLayout.RegisterTaskItemView(itemLayout);
		}

		private void OnScrolled(object sender, ScrolledEventArgs e)
		{
			// With header height H, the label fades linearly over the first H/2 of scrolling. For
			// example, if H=100 and ScrollY=25, opacity is 1 - 25/50 = 0.5. Past H/2 the label is
			// hidden, and a negative offset (overscroll) keeps it fully visible.
			if (e.ScrollY <= CynenoDesignStats.StatsHeaderLabel.Height * 0.5 &&
				e.ScrollY >= 0)
			{
				_headerLabel.Opacity = 1 - (Math.Min(CynenoDesignStats.StatsHeaderLabel.Height * 0.5,
					e.ScrollY)) / (CynenoDesignStats.StatsHeaderLabel.Height * 0.5);
			}
			else
			{
				_headerLabel.Opacity = (e.ScrollY < 0 ? 1 : 0);
			}
		}

		public override void OnAppearing()
		{
			DFNFirebaseAnalyticsManager.Instance.SendEvent("df_view_stats");
			// The scroll is not awaited, so the steps below run while the view returns to the top.
			if (_contentsScrollView.ScrollY != 0)
			{
				_contentsScrollView.ScrollToAsync(0, 0, false);
			}
			// PivotDay takes the current time and PivotMonth takes today at midnight. Both are set
			// before the sections' OnAppearing calls below.
			DFCStatsUtility.PivotDay = DateTime.Now;
			DFCStatsUtility.PivotMonth = DateTime.Today;

			_headerLabel.Text = GetRandomStatsMessage();

			_habitRateLayout.OnAppearing();
			_habitProgressLayout.OnAppearing();
			_tasksCompletedLayout.OnAppearing();
			_dreamComparisonLayout.OnAppearing();
		}

		private string[] _messages;

		private string GetRandomStatsMessage()
		{
			// If there is no user, name is null, and concatenation treats it as empty. The
			// greeting then ends with just the comma, a newline and, for some messages, '!'.
			var name = DFMAuthManager.Instance.DFMUser?.Name;
			// The array is rebuilt on every call so that it picks up the current name. A new
			// Random then chooses one of the eleven entries.
			_messages = new string[]
			{
				PurpleStatString.Change_for_the_better_text + ',' + '\n' + name,
				PurpleStatString.Dont_forget_to_log_your_habits_text + ',' + '\n' + name + '!',
				PurpleStatString.Keep_going_text + ',' + '\n' + name + '!',
				PurpleStatString.You_should_be_proud_of_yourself_text + ',' + '\n' + name + '!',
				PurpleStatString.You_can_do_it_text + ',' + '\n' + name + '!',
				PurpleStatString.View_your_progress_text + ',' + '\n' + name,
				PurpleStatString.View_your_growth_text + ',' + '\n' + name,
				PurpleStatString.Track_your_progress_text + ',' + '\n' + name,
				PurpleStatString.Start_a_streak_text + ',' + '\n' + name + '!',
				PurpleStatString.See_your_improvement_text + ',' + '\n' + name + '!',
				PurpleStatString.Keep_it_up_text + ',' + '\n' + name + '!'
			};
			return _messages[new Random().Next(_messages.Length)];
		}

		#region -- Layout Methods --
		protected override void LayoutChildren(double x, double y, double width, double height)
		{
			// The gradient image covers exactly the height above the point where the background
			// area starts, so the two meet without a gap.
			SetBackgroundImageRectangle(new Rectangle(x, y, width,
				CynenoDesignStats.StatsScrollStartY.Value + CynenoDesignStats.StatsMarginTop.Value));
			_headerLabel.Layout(CynenoDesignStats.StatsHeaderLabel.RectangleInLayout(x, y));
			_backgroundAreaBoxView.Layout(new Rectangle(x, y +
				CynenoDesignStats.StatsScrollStartY.Value + CynenoDesignStats.StatsMarginTop.Value,
				width, height - CynenoDesignStats.StatsScrollStartY.Value));
			// The scroll view begins StatsMarginTop higher than the background area, so the first
			// section's top margin scrolls over the gradient.
			_contentsScrollView.Layout(new Rectangle(x, y + CynenoDesignStats.StatsScrollStartY.Value,
				width, height - CynenoDesignStats.StatsScrollStartY.Value));
			_topScrollButton.Layout(CynenoDesignStats.StatsTopButton.RectangleInLayoutFromBottom(x, y, width, height));

			base.LayoutChildren(x, y, width, height);
		}
		#endregion
	}
}
