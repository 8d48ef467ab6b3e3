/*
 * Detail screen for an existing habit, shown through a single shared instance whose BindingContext
 * is a DFAItemViewModel. The description sits at the top, and the repeat days, related dream,
 * category and note stack inside a scroll view below it; an action bar at the bottom raises
 * Completed, Deleted and Shared. Marking the habit done sets Accomplished and shows a popup that
 * is created on first use. Deleting asks for confirmation and then flags the habit. The on-screen
 * back button and the hardware key both go through the explicit IPressBackButton implementation,
 * which closes the popup before the page.
 */
namespace Cyneno

{
	using Xamarin.Forms;

	public class DFCHabitEditLayout : DFALayout, IPressBackButton
	{
		private static DFCHabitEditLayout _instance;

		private readonly DFCImageButton _backButton;
		private readonly DFCItemDetailDescriptionLayout _descriptionLayout;
		private readonly DFCScrollView _contentScrollLayout;
		private readonly DFCStackLayout _contentStackLayout;
		private readonly DFCHabitRepeatDaysLayout _repeatDaysLayout;
		private readonly DFCItemDetailRelatedDreamLayout _relatedDreamLayout;
		private readonly DFCItemDetailCategoryLayout _categoryLayout;
		private readonly DFCItemDetailNoteLayout _noteLayout;
		private readonly DFCItemDetailActionLayout _actionLayout;
		/// <summary>
		/// Not readonly: it stays null until the first habit is marked done and is reused after
		/// that, so LayoutChildren and the back handler check it for null.
		/// </summary>
		private DFCHabitAccomplishedPopup _habitAccomplishedLayout;

		#region Constructor
		public static DFCHabitEditLayout Instance
		{
			get
			{
				return _instance ?? (_instance = new DFCHabitEditLayout());
			}
		}

		private DFCHabitEditLayout()
		{
			BackgroundColor = Color.White;

			_backButton = new DFCImageButton
			{
				Padding = new Thickness(
					CynenoDesignItemDetail.BackButtonPaddingLeft.Value,
					CynenoDesignItemDetail.BackButtonPaddingTop.Value,
					CynenoDesignItemDetail.BackButtonPaddingRight.Value,
					CynenoDesignItemDetail.BackButtonPaddingBottom.Value),
				Source = "commonbackbuttongray",
			};
			Children.Add(_backButton);
			// Casts to the interface because PressBackButton is implemented explicitly, so the
			// on-screen button and the hardware key share one path.
			_backButton.Clicked += (sender, args) =>
			{
				((IPressBackButton)this).PressBackButton();
			};

			_descriptionLayout = new DFCItemDetailDescriptionLayout
			{
				BackgroundColor = Color.Transparent,
				VerticalOptions = LayoutOptions.StartAndExpand,
				TextColor = DFTheme.ColorDetailDark,
				FontFamily = DFUtility.GetRubikFontFamily(),
				FontSize = CynenoDesignItemDetail.DetailCommonEditTitleFontSize.Value,
				MaxLines = 4,
				LineHeight = CynenoDesignItemDetail.DetailCommonEditTitleTextLineHeight,
			};
			Children.Add(_descriptionLayout);

			_repeatDaysLayout = new DFCHabitRepeatDaysLayout(true, true)
			{
				WidthRequest = CynenoDesignItemDetail.DetailHabitRepeatDaysBox.Width,
				HeightRequest = CynenoDesignItemDetail.DetailHabitRepeatDaysBox.Height,
			};
			_relatedDreamLayout = new DFCItemDetailRelatedDreamLayout
			{
				WidthRequest = CynenoDesignItemDetail.DetailCommonBoxWidth.Value,
				HeightRequest = CynenoDesignItemDetail.DetailCommonBoxHeight.Value,
			};
			_categoryLayout = new DFCItemDetailCategoryLayout
			{
				WidthRequest = CynenoDesignItemDetail.DetailCommonBoxWidth.Value,
				HeightRequest = CynenoDesignItemDetail.DetailCommonBoxHeight.Value,
			};
			_noteLayout = new DFCItemDetailNoteLayout
			{
				WidthRequest = CynenoDesignItemDetail.DetailCommonBoxWidth.Value,
			};

			// Only the boxes under the title scroll; the title, back button and action bar are
			// laid out outside the scroll view.
			_contentScrollLayout = new DFCScrollView
			{
				BackgroundColor = Color.Transparent,
				IsOverScrollEnabledOnAndroid = false,
			};
			_contentStackLayout = new DFCStackLayout();
			_contentStackLayout.Children.Add(_repeatDaysLayout);
			_contentStackLayout.Children.Add(_relatedDreamLayout);
			_contentStackLayout.Children.Add(_categoryLayout);
			_contentStackLayout.Children.Add(_noteLayout);
			_contentScrollLayout.Content = _contentStackLayout;

			Children.Add(_contentScrollLayout);

			_actionLayout = new DFCItemDetailActionLayout();
			_actionLayout.Completed += OnCompleted;
			_actionLayout.Deleted += OnDelete;
			_actionLayout.Shared += OnShared;
			Children.Add(_actionLayout);
		}

		/// <summary>
		/// Builds a plain-text summary and hands it, with a subject, to the share helper. The
		/// repeat-days and related-dream labels are always written, but their values are left empty
		/// when the repeat string is blank, when no dream id is set, or when the dream is missing
		/// or flagged as deleted.
		/// </summary>
		private async void OnShared(object sender, System.EventArgs e)
		{
			if (!(BindingContext is DFAItemViewModel itemViewModel))
			{
				return;
			}

			DFNFirebaseAnalyticsManager.Instance.SendEvent(
				"df_click_habit_sharedetail",
				"title",
				itemViewModel.Description);

			var stringBuilder = new System.Text.StringBuilder();
			// A favorite habit gets a star after its description.
			_ = stringBuilder.Append("Habit: "
				+ itemViewModel.Description
				+ (itemViewModel.Favorite == 1 ? " ★" : ""));
			_ = stringBuilder.Append("\n\n• Repeat days: ");
			var repeatDaysString = DFCStringService.GenerateRepeatDaysString(itemViewModel.Dayofweek);
			if (!string.IsNullOrWhiteSpace(repeatDaysString))
			{
				_ = stringBuilder.Append(repeatDaysString);
			}
			_ = stringBuilder.Append("\n• Related dream: ");
			if (!string.IsNullOrWhiteSpace(itemViewModel.Iditem))
			{
				var relatedDreamViewModel = DFAItemViewModelManager.Instance.GetViewModelById("dream", itemViewModel.Iditem);
				if (relatedDreamViewModel != null && relatedDreamViewModel.Deleted == 0)
				{
					_ = stringBuilder.Append(relatedDreamViewModel.Description);
				}
			}
			_ = stringBuilder.Append("\n• Category: " + itemViewModel.AbsoluteCategory);
			// The note is appended as it is, even when empty, followed by a fixed sign-off.
			_ = stringBuilder.Append("\n\n▌Note\n" + itemViewModel.Note + "\n\nSent with Cyneno. Available free for your Android phone - https://download.example/app");

			var text = stringBuilder.ToString();
			var subject = "Cyneno - Habit: " + itemViewModel.Description;
			await Modules.Utility.DFMUtilityShare.ShareTextAndUriAndSubject(text, "", subject);
		}

		/// <summary>
		/// When e.Result is true, the habit was marked done: two analytics events are sent,
		/// Accomplished becomes 1 and the popup is shown, being created and added as a child only
		/// the first time. When it is false, a cancel event is sent and Accomplished goes back to 0
		/// without touching the popup.
		/// </summary>
		private void OnCompleted(object sender, DFCBooleanEventArgs e)
		{
			if (!(BindingContext is DFAItemViewModel itemViewModel))
			{
				return;
			}

			if (e.Result)
			{
				DFNFirebaseAnalyticsManager.Instance.SendEvent(
					"df_click_habit_done",
					"title",
					itemViewModel.Description);

				DFNFirebaseAnalyticsManager.Instance.SendEvent(
					"df_view_habit_archived",
					"title",
					itemViewModel.Description);

				itemViewModel.Accomplished = 1;

				if (_habitAccomplishedLayout == null)
				{
					_habitAccomplishedLayout = new DFCHabitAccomplishedPopup();
					Children.Add(_habitAccomplishedLayout);
				}
				_habitAccomplishedLayout.IsVisible = true;
			}
			else
			{
				DFNFirebaseAnalyticsManager.Instance.SendEvent(
					"df_click_habit_canceldone",
					"title",
					itemViewModel.Description);

				itemViewModel.Accomplished = 0;
			}
		}

		/// <summary>
		/// Always returns true: a visible popup is hidden first and the page stays open; otherwise
		/// the page is popped.
		/// </summary>
		bool IPressBackButton.PressBackButton()
		{
			if (_habitAccomplishedLayout?.IsVisible ?? false)
			{
				_habitAccomplishedLayout.IsVisible = false;
				return true;
			}
			CynenoPageManager.Instance.Pop(this);
			return true;
		}

		public override void OnAppearing()
		{
			if (!(BindingContext is DFAItemViewModel itemViewModel))
			{
				return;
			}

			DFNFirebaseAnalyticsManager.Instance.SendEvent(
				"df_view_habit_detail",
				"title",
				itemViewModel.Description);

			// Every appearance resets the scroll position to the top without animation; the
			// returned task is not awaited.
			_ = _contentScrollLayout.ScrollToAsync(0, 0, false);
			base.OnAppearing();
		}

		private void OnDelete(object sender, System.EventArgs e)
		{
			if (!(BindingContext is DFAItemViewModel itemViewModel))
			{
				return;
			}

			// The description is shortened with TruncateString and put in quotes before the
			// localized delete message, and the answer is sent to OnDeleteConfirmed.
			var title = itemViewModel.Description;
			title = DFCStringService.TruncateString(title);
			CynenoPopupLayout.Instance.DisplayAlert(
				"",
				"\"" + title + "\" " + Localization.LocalString.delete_message,
				Localization.LocalString.delete_confirm_text,
				ThemePurple.PurpleCommonString.Cancel_text,
				OnDeleteConfirmed);
		}

		/// <summary>
		/// The popup callback. Only a sender that is an CynenoPopupCallbackObject with Result true
		/// counts as confirmed. The habit is flagged as deleted rather than removed, and then the
		/// page is closed.
		/// </summary>
		public void OnDeleteConfirmed(object sender, System.EventArgs e)
		{
			if (!(BindingContext is DFAItemViewModel itemViewModel))
			{
				return;
			}

			if (!(sender is CynenoPopupCallbackObject callback))
			{
				return;
			}

			if (callback.Result)
			{
				itemViewModel.Deleted = 1;
				CynenoPageManager.Instance.Pop(this);
			}
		}
		#endregion

		protected override void LayoutChildren(double x, double y, double width, double height)
		{
			// The title is measured at its design width, and its requested height decides where
			// the scroll area begins. For example, with a title Y of 100, a measured height of 60
			// and a top margin of 20, the padding is 180, so the scroll view starts at y + 180 and
			// is height − 180 − BottomAction.Height tall, ending at the action bar.
			var descriptionLayoutDesiredSize = _descriptionLayout.Measure(CynenoDesignItemDetail.DetailCommonEditTitle.Width, height, MeasureFlags.None);
			_descriptionLayout.Layout(new Rectangle(
				new Point(x + CynenoDesignItemDetail.DetailCommonEditTitle.X, y + CynenoDesignItemDetail.DetailCommonEditTitle.Y),
				descriptionLayoutDesiredSize.Request));
			_backButton.Layout(CynenoDesignItemDetail.BackButton.RectangleInLayout(x, y));

			var padding = CynenoDesignItemDetail.DetailCommonEditTitle.Y + descriptionLayoutDesiredSize.Request.Height
				+ CynenoDesignItemDetail.DreamSubItemMarginScrollVerticalTop.Value;

			_contentScrollLayout.Layout(new Rectangle(
				x,
				y + padding,
				width,
				height - padding - CynenoDesignItemDetail.BottomAction.Height));

			_actionLayout.Layout(CynenoDesignItemDetail.BottomAction.RectangleInLayoutFromBottom(x, y, width, height));

			// The popup covers the whole page, but it is laid out only once it exists.
			_habitAccomplishedLayout?.Layout(new Rectangle(x, y, width, height));
		}
	}
}
