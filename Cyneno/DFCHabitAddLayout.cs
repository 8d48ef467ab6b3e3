/*
 * Full-screen form for creating one habit. The list screen binds a fresh DFAItemViewModel as
 * BindingContext and pushes the single shared instance, the child layouts edit that view model,
 * and the action bar's Completed or Canceled events drive the exit. On completion, SaveChanges
 * validates the habit, fills in fixed habit fields, renumbers the existing habits and stores the
 * item; Completed is then raised for listeners before the page pops. On cancel or the back key,
 * Updated decides whether a discard confirmation is shown first, and LayoutChildren places every
 * child from fixed design rectangles.
 */
namespace Cyneno

{
	using System;
	using Cyneno.Modules.Auth;

	public class DFCHabitAddLayout : DFCNavigationLayout
	{
		/// <summary>
		/// Created on the first read of Instance and reused afterwards, so each new habit is shown
		/// by replacing BindingContext on the same page.
		/// </summary>
		private static DFCHabitAddLayout _instance;

		/// <summary>
		/// Raised only after SaveChanges returns true, and before the page is popped.
		/// </summary>
		public event EventHandler Completed;

		private readonly Xamarin.Forms.Image _bottomGradient;

		private readonly DFCHabitDescriptionAddLabelLayout _descriptionLayout;
		private readonly DFCItemDetailRelatedDreamLayout _relatedDreamLayout;
		private readonly DFCHabitRepeatDaysLayout _repeatDaysLayout;
		private readonly DFCItemAddExampleHeaderLayout _exampleHeaderLayout;
		private readonly DFCItemAddExampleLayout _exampleLayout;
		private readonly DFCItemAddActionLayout _actionLayout;

		#region Constructor
		public static DFCHabitAddLayout Instance
		{
			get
			{
				return _instance ?? (_instance = new DFCHabitAddLayout());
			}
		}

		/// <summary>
		/// True when the form holds anything worth warning about: a non-blank description, a
		/// category other than "General", or any bit of DFCHabitRepeatDaysLayout.DayBits set in
		/// Dayofweek. For example, a blank habit in "General" with Dayofweek 0 gives false, so
		/// cancelling closes at once.
		/// </summary>
		public bool Updated
		{
			get
			{
				if (!(BindingContext is DFAItemViewModel itemViewModel))
				{
					return false;
				}

				if (!string.IsNullOrWhiteSpace(itemViewModel.Description))
				{
					return true;
				}

				if (!itemViewModel.AbsoluteCategory.Equals("General"))
				{
					return true;
				}

				if ((Convert.ToInt32(itemViewModel.Dayofweek) & DFCHabitRepeatDaysLayout.DayBits) != 0)
				{
					return true;
				}

				return false;
			}
		}

		/// <summary>
		/// Returns false without saving when there is no view model, when the description is blank,
		/// or when DFAItemModelManager already holds the item, which stops a second tap from adding
		/// it twice.
		/// </summary>
		public bool SaveChanges()
		{
			if (!(BindingContext is DFAItemViewModel itemViewModel))
			{
				return false;
			}

			if (string.IsNullOrWhiteSpace(itemViewModel.Description))
			{
				return false;
			}

			if (DFAItemModelManager.Instance.Contains(itemViewModel.Item))
			{
				DFLog.W("Protect double adding : " + itemViewModel.Description);
				return false;
			}

			itemViewModel.Idowner = DFMAuthManager.Instance.DFMUser.Id;
			itemViewModel.Type = "habit";
			itemViewModel.Priority = 0;
			itemViewModel.Favorite = 0;
			itemViewModel.Accomplished = 0;
			itemViewModel.Deleted = 0;
			itemViewModel.Active = 1;

			// Under a lock on the view-model manager, existing habits are renumbered 1..n in list
			// order, which leaves priority 0 for the new one; with three habits they become 1, 2,
			// 3. The item is then added and written to the database immediately.
			lock (DFAItemViewModelManager.Instance)
			{
				var habitViewModelList = DFAItemViewModelManager.Instance.GetViewModelList("habit", null);
				if (habitViewModelList != null && habitViewModelList.Count > 0)
				{
					for (var i = 0; i < habitViewModelList.Count; i++)
					{
						habitViewModelList[i].Priority = i + 1;
					}
				}

				DFAItemModelManager.Instance.AddItem(itemViewModel.Item);
				DFAItemModelManager.Instance.UpdateDBNow();
			}

			return true;
		}

		private DFCHabitAddLayout()
		{
			BackgroundColor = Xamarin.Forms.Color.White;

			this.BackgroundImage.Source = "habitbackground";
			SetTitle("");

			#region Layout

			// Children are added in z-order: the gradient lies over the example list, and the
			// action bar and example header come after it so they sit on top.
			_descriptionLayout = new DFCHabitDescriptionAddLabelLayout();
			Children.Add(_descriptionLayout);

			_repeatDaysLayout = new DFCHabitRepeatDaysLayout(false, false);
			Children.Add(_repeatDaysLayout);

			_relatedDreamLayout = new DFCItemDetailRelatedDreamLayout();
			Children.Add(_relatedDreamLayout);

			_exampleLayout = new DFCItemAddExampleLayout();
			Children.Add(_exampleLayout);

			// InputTransparent lets touches pass through the fade to the example list beneath it.
			_bottomGradient = new Xamarin.Forms.Image()
			{
				Source = "listbottomgradient",
				Aspect = Xamarin.Forms.Aspect.Fill,
				InputTransparent = true,
			};
			Children.Add(_bottomGradient);

			_actionLayout = new DFCItemAddActionLayout();
			_actionLayout.Canceled += OnCanceled;
			_actionLayout.Completed += OnCompleted;
			Children.Add(_actionLayout);

			_exampleHeaderLayout = new DFCItemAddExampleHeaderLayout
			{
				Title = ThemePurple.PurpleHabitString.Habit_examples_text,
				IconUri = "habitsuggestionicon",
			};
			Children.Add(_exampleHeaderLayout);
			// Changing the example category reloads the suggestion list.
			_exampleHeaderLayout.CategoryChanged += OnCategoryChanged;
			#endregion
		}
		#endregion

		private void OnCompleted(object sender, EventArgs e)
		{
			if (!(BindingContext is DFAItemViewModel itemViewModel))
			{
				return;
			}

			if (SaveChanges())
			{
				DFNFirebaseAnalyticsManager.Instance.SendEvent(
					"df_click_habit_create",
					"title",
					itemViewModel.Description);

				Completed?.Invoke(this, EventArgs.Empty);
			}
			// The page pops whether or not the save succeeded; only the analytics event and
			// Completed depend on the save.
			CynenoPageManager.Instance.Pop(this);
		}

		private void OnCategoryChanged(object sender, EventArgs e)
		{
			_exampleLayout.DFAUpdate();
		}

		/// <summary>
		/// Always consumes the back key and routes it through the same confirmation as the cancel
		/// button.
		/// </summary>
		public override bool PressBackButton()
		{
			Cancel();
			return true;
		}

		private void OnCanceled(object sender, EventArgs e)
		{
			Cancel();
		}

		public override void OnAppearing()
		{
			DFNFirebaseAnalyticsManager.Instance.SendEvent("df_view_habit_add");
		}

		private void Cancel()
		{
			if (Updated)
			{
				CynenoPopupLayout.Instance.DisplayAlert(
					"",
					Localization.LocalString.Cancel_warning,
					Localization.LocalString.Proceed_text,
					ThemePurple.PurpleCommonString.Cancel_text,
					CancelCallback);
			}
			else
			{
				CynenoPageManager.Instance.Pop(this);
			}
		}

		/// <summary>
		/// Only a CynenoPopupCallbackObject whose Result is true closes the page; any other answer
		/// keeps the form open.
		/// </summary>
		private void CancelCallback(object sender, EventArgs e)
		{
			if (!(sender is CynenoPopupCallbackObject callback))
			{
				return;
			}

			if (callback.Result)
			{
				CynenoPageManager.Instance.Pop(this);
			}
		}

		protected override void LayoutChildren(double x, double y, double width, double height)
		{
			SetBackgroundImageRectangle(CynenoDesignItemList.HabitBackgroundImage.RectangleInLayout(x, y));

			_descriptionLayout.Layout(CynenoDesignItemDetail.DetailAddCommonTitleBox.RectangleInLayout(x, y));
			_repeatDaysLayout.Layout(CynenoDesignItemDetail.DetailHabitRepeatDaysBox.RectangleInLayout(x, y));
			_relatedDreamLayout.Layout(CynenoDesignItemDetail.DetailHabitRelatedDreamBox.RectangleInLayout(x, y));
			_exampleHeaderLayout.Layout(CynenoDesignItemDetail.DetailHabitSuggestionsBox.RectangleInLayout(x, y));

			// The example list starts just below the suggestions header. Its height is the page
			// height minus the gradient's design Y, plus ExtraScrollBoxHeight, minus the list's
			// top. For example, with height 800, gradient Y 200, extra 50 and a top of 300, the
			// height is 800 − 200 + 50 − 300 = 350.
			var exampleListY = CynenoDesignItemDetail.DetailHabitSuggestionsBox.Y + CynenoDesignItemDetail.DetailHabitSuggestionsBox.Height;
			_exampleLayout.Layout(new Xamarin.Forms.Rectangle(
				x,
				exampleListY,
				width,
				height - CynenoDesignItemDetail.DetailAddHabitBottomGradient.Y + CynenoDesignItemList.ExtraScrollBoxHeight.Value - exampleListY));
			_bottomGradient.Layout(CynenoDesignItemDetail.DetailAddHabitBottomGradient.RectangleInLayoutFromBottom(x, y, width, height));
			_actionLayout.Layout(CynenoDesignItemDetail.DetailAddAction.RectangleInLayoutFromBottom(x, y, width, height));

			base.LayoutChildren(x, y, width, height);
		}
	}
}
