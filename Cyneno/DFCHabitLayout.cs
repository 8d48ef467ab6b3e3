/*
 * Habit list screen, kept as one shared instance and built on DFCDragAndDropLayout, with a list
 * view bound to the habit view models. Sort and filter changes from the tab bar, and sort changes
 * from the sort label, reload the list from DFAItemViewModelManager.GetVisibleViewModelList. The
 * add button checks two count limits, builds a temporary habit model and, under the purple theme,
 * hands it to DFCHabitAddLayout; finishing there scrolls this list to the top. Edit mode swaps the
 * tab bar for the edit tab bar, shows select-all and the edit label, and sets the manager's
 * Editing flag, which the back key reads to leave edit mode instead of the page.
 */
namespace Cyneno

{
	using Xamarin.Forms;

	public class DFCHabitLayout : DFCDragAndDropLayout
	{
		private static DFCHabitLayout _instance;

		#region Header

		private readonly DFCSortLabelLayout _sortLabel;
		private readonly DFCTabBarLayout _tabBarLayout;
		/// <summary>
		/// Shares the tab bar's rectangle; OnEditStart and OnEditCancel keep exactly one of the two
		/// visible.
		/// </summary>
		private DFCHabitEditTabbarLayout EditTabbarLayout;

		/// <summary>
		/// Toggling it either selects every habit of the list's view type or clears the selection,
		/// through OnSelectAll.
		/// </summary>
		private DFCOnOffImageButton SelectAllButton;
		private DFALabel EditLabel;

		private readonly DFCImageButton _infoButton;

		#endregion

		#region Constructor
		public static DFCHabitLayout Instance
		{
			get
			{
				return _instance ?? (_instance = new DFCHabitLayout());
			}
		}

		private DFCHabitLayout()
		{
			BackgroundColor = Color.White;

			this.BackgroundImage.Source = "habitbackground";
			this.AddButtonUri = "habitaddicon";

			SetTitle(Localization.LocalString.Habit_text);

			// The initial source is the full habit list from the manager; OnAppearing and the sort
			// and filter handlers replace it with the visible list.
			ItemListView = new DFAItemListView(ListViewCachingStrategy.RecycleElement)
			{
				DFASource = DFAItemViewModelManager.Instance.GetViewModelList("habit", null),
				RowHeight = (int)CynenoDesignItem.ItemHeight.Value,
				ViewType = "habit",
			};
			this.SetListContent();

			// Hidden at first; its own SortChanged also reloads the list.
			_sortLabel = new DFCSortLabelLayout(ItemListView.ViewType)
			{
				IsVisible = false,
			};
			Children.Add(_sortLabel);

			_sortLabel.SortChanged += OnSortChanged;

			_tabBarLayout = new DFCTabBarLayout(ItemListView.ViewType);
			Children.Add(_tabBarLayout);

			// A sort change from the tab bar both reloads the list and refreshes the sort label.
			_tabBarLayout.SortChanged += OnSortChanged;
			_tabBarLayout.SortChanged += this.UpdateSortLabel;
			_tabBarLayout.FilterStatusChanged += OnFilterStatusChanged;

			EditTabbarLayout = new DFCHabitEditTabbarLayout
			{
				ItemListView = ItemListView,
				IsVisible = false,
			};
			Children.Add(EditTabbarLayout);

			SelectAllButton = new DFCOnOffImageButton(false)
			{
				ImageOnUri = "iconselectall",
				ImageOffUri = "iconselectoff",
				Padding = new Thickness(CynenoDesignItemList.SelectAllButtonPadding.Value),
			};

			SelectAllButton.StatusChanged += OnSelectAll;

			Children.Add(SelectAllButton);

			EditLabel = new DFALabel
			{
				FontFamily = DFUtility.GetFontFamilyBold(),
				FontSize = CynenoDesignItemList.EditLabelFontSize.Value,
				Text = Localization.LocalString.Edit_text,
				TextColor = DFTheme.ColorLightText,
				HorizontalTextAlignment = TextAlignment.Start,
				VerticalTextAlignment = TextAlignment.Center,
			};
			Children.Add(EditLabel);

			// Reading Instance here creates the add page if it does not exist yet; its Completed
			// fires after a habit is saved, and this list then scrolls to the top without
			// animation.
			DFCHabitAddLayout.Instance.Completed += OnCompleted;

			_infoButton = new DFCImageButton
			{
				Source = "iconinfowhite",
				Padding = CynenoDesignItemList.InfoButtonPadding.Value,
			};
			Children.Add(_infoButton);
			_infoButton.Clicked += OnInfoClicked;
		}

		private void UpdateSortLabel(object sender, System.EventArgs e)
		{
			_sortLabel.DFAUpdate();
		}

		private void OnFilterStatusChanged(object sender, System.EventArgs e)
		{
			if (ItemListView == null)
			{
				return;
			}
			this.ItemListView.DFASource = DFAItemViewModelManager.Instance.GetVisibleViewModelList(ItemListView.ViewType);
		}

		private void OnCompleted(object sender, System.EventArgs e)
		{
			this.ScrollToTop(false);
		}

		private void OnInfoClicked(object sender, System.EventArgs e)
		{
			DFNFirebaseAnalyticsManager.Instance.SendEvent("df_click_habit_list_info");
			CynenoPurpleMainLayout.Instance.DisplayScrollDialogWithFormattedText(DFCStringService.InfoHabitFormattedString);
		}

		private void OnSortChanged(object sender, System.EventArgs e)
		{
			if (this.ItemListView == null)
			{
				return;
			}
			this.ItemListView.DFASource = DFAItemViewModelManager.Instance.GetVisibleViewModelList(ItemListView.ViewType);
		}

		private void OnSelectAll(object sender, System.EventArgs e)
		{
			if (ItemListView == null)
			{
				return;
			}

			if (SelectAllButton.Status)
			{
				DFAItemViewModelManager.Instance.SelectAll(ItemListView.ViewType);
			}
			else
			{
				DFAItemViewModelManager.Instance.UnSelectAll();
			}
		}
		#endregion

		#region Event
		protected override void OnTapEditButton(object sender, System.EventArgs e)
		{
			this.OnEditStart(sender, e);
			base.OnTapEditButton(sender, e);
		}

		/// <summary>
		/// Refuses with a dialog when the habits still to do reach MaximumCurrentHabitCount, or
		/// when all habits reach MaximumTotalHabitCount, checked in that order.
		/// </summary>
		protected override void OnAddClicked(object sender, System.EventArgs e)
		{
			if (DFAItemHistoryManager.Instance.NumHabitToDo() >= DFConstants.MaximumCurrentHabitCount)
			{
				CynenoPurpleMainLayout.Instance.DisplaySimpleDialog($"Oops, the number of habits has reached its limit. You can only create up to {DFConstants.MaximumCurrentHabitCount} habits excluding archived habits.");
				return;
			}

			if (DFAItemHistoryManager.Instance.NumHabit(null) >= DFConstants.MaximumTotalHabitCount)
			{
				CynenoPurpleMainLayout.Instance.DisplaySimpleDialog($"Oops, the number of habits has reached its limit. You can only create up to {DFConstants.MaximumTotalHabitCount} total habits.");
				return;
			}

			// The new model carries a temporary id and the "General" category, which
			// DFCHabitAddLayout.Updated treats as unchanged, so an untouched form can be cancelled
			// without a prompt.
			var model = new DFAItemModel
			{
				Idowner = Cyneno.Modules.Auth.DFMAuthManager.Instance.DFMUser.Id,
				Type = "habit",
				Priority = 0,
				Favorite = 0,
				Accomplished = 0,
				Deleted = 0,
				Active = 1,
				TempID = DFUtility.GetTempID(),
				TemporaryID = true,
				Category = "General",
			};

			var viewModel = new DFAItemViewModel(model);
			// The add page is pushed only under the purple theme; clearing the selection and
			// calling the base handler happen in every case that passes the limits.
			if (CynenoThemeSetting.Theme == CynenoThemeSetting.CynenoTheme.Purple)
			{
				DFCHabitAddLayout.Instance.BindingContext = viewModel;
				CynenoPageManager.Instance.Push(DFCHabitAddLayout.Instance);
			}

			DFAItemViewModelManager.Instance.UnSelectAll();
			base.OnAddClicked(sender, e);
		}
		#endregion

		#region Overloading
		/// <summary>
		/// Enters edit mode: the header title and info button are hidden, select-all and the edit
		/// label are shown, and the back button is disabled. A Done label wired to OnEditCancel is
		/// added only when the list shows habits, and the selection is cleared last.
		/// </summary>
		public void OnEditStart(object sender, System.EventArgs e)
		{
			_tabBarLayout.IsVisible = false;
			EditTabbarLayout.IsVisible = true;

			SetTitle("");
			this.EnableBackButton = false;
			this.SelectAllButton.IsVisible = true;
			this.EditLabel.IsVisible = true;

			this._infoButton.IsVisible = false;

			DFAItemViewModelManager.Instance.Editing = true;

			if (ItemListView != null)
			{
				if (ItemListView.ViewType == "habit")
				{
					this.EnableRightButtonLabel(Localization.LocalString.Done_text, OnEditCancel);
				}
			}
			DFAItemViewModelManager.Instance.UnSelectAll();
		}

		/// <summary>
		/// Undoes OnEditStart and resets the select-all button through StatusWithEvent.
		/// </summary>
		public void OnEditCancel(object sender, System.EventArgs e)
		{
			_tabBarLayout.IsVisible = true;
			EditTabbarLayout.IsVisible = false;

			this._infoButton.IsVisible = true;

			DFAItemViewModelManager.Instance.Editing = false;

			SetTitle(Localization.LocalString.Habit_text);
			this.EnableBackButton = true;
			this.SelectAllButton.IsVisible = false;
			this.EditLabel.IsVisible = false;
			this.SelectAllButton.StatusWithEvent = false;

			this.DisableRightButtonLabel();
		}

		/// <summary>
		/// Each appearance resets the view status, reloads the visible habits and forces the page
		/// out of edit mode.
		/// </summary>
		public override void OnAppearing()
		{
			DFNFirebaseAnalyticsManager.Instance.SendEvent(
				"df_view_habit_list");

			DFAItemViewModelManager.Instance.ResetViewStatus();
			this.ItemListView.DFASource = DFAItemViewModelManager.Instance.GetVisibleViewModelList("habit");
			_tabBarLayout.OnAppearing();
			_sortLabel.OnAppearing();
			this.OnEditCancel(this, System.EventArgs.Empty);
		}

		/// <summary>
		/// In edit mode, the back key only leaves edit mode and is consumed; otherwise the base
		/// class decides what happens.
		/// </summary>
		public override bool PressBackButton()
		{
			if (!DFAItemViewModelManager.Instance.Editing)
			{
				return base.PressBackButton();
			}
			this.OnEditCancel(this, System.EventArgs.Empty);
			return true;
		}
		#endregion

		protected override void LayoutChildren(
			double x,
			double y,
			double width,
			double height)
		{
			SetBackgroundImageRectangle(CynenoDesignItemList.HabitBackgroundImage.RectangleInLayout(x, y));

			// The list runs from ListHabitY down to the bottom gradient. For example, with height
			// 800, ListHabitY 120 and BottomGradientHeight 80, it is 600 tall.
			this.SetListLayout(new Rectangle(
				x,
				y + CynenoDesignItemList.ListHabitY.Value,
				width,
				height - CynenoDesignItemList.ListHabitY.Value - CynenoDesignItemList.BottomGradientHeight.Value));

			_sortLabel.Layout(CynenoDesignItemList.ListBottomSortIndicator.RectangleInLayoutFromBottom(x, y, width, height));
			_tabBarLayout.Layout(CynenoDesignItemList.ListBottomTabbar.RectangleInLayoutFromBottom(x, y, width, height));
			EditTabbarLayout.Layout(CynenoDesignItemList.ListBottomTabbar.RectangleInLayoutFromBottom(x, y, width, height));

			SelectAllButton.Layout(CynenoDesignItemList.SelectAllButton.RectangleInLayout(x, y));
			EditLabel.Layout(CynenoDesignItemList.EditLabel.RectangleInLayout(x, y));

			_infoButton.Layout(CynenoDesignItemList.InfoButtonHabit.RectangleInLayout(x, y));

			base.LayoutChildren(x, y, width, height);
		}
	}
}
