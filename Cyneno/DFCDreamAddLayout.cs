/*
 * Runs a single shared page for adding a "dream" item, bound to a DFAItemViewModel through
 * BindingContext. The constructor builds and wires the child views, and LayoutChildren places them
 * using the design rectangles. Confirming through the action bar calls SaveChanges, raises
 * Completed and then pops the page. Cancelling or pressing back checks Updated and asks for
 * confirmation before popping when the user has entered anything. A category change in the example
 * header refreshes the example list.
 */
using System;
using Cyneno.Localization;
using Cyneno.Modules.Auth;
using Cyneno.ThemePurple;

using Xamarin.Forms;
using System.Collections.ObjectModel;

namespace Cyneno
{
	public class DFCDreamAddLayout : DFCNavigationLayout
	{
		/// <summary>
		/// Raised only after SaveChanges succeeds, and before the page is popped.
		/// </summary>
		public EventHandler Completed;

		private static DFCDreamAddLayout _instance;

		readonly Image _bottomGradient;

		readonly DFCDreamDescriptionAddLabelLayout				_descriptionLayout;
		readonly DFCItemDetailDueLayout							_dueLayout;
		readonly DFCItemAddExampleHeaderLayout					_exampleHeaderLayout;
		readonly DFCItemAddExampleLayout						_exampleLayout;
		readonly DFCItemAddActionLayout							_actionLayout;
		public static DFCDreamAddLayout Instance
		{
			get
			{
				// Created lazily on first access, and every later access returns this same page
				// object, so its children persist between uses.
				return _instance ?? (_instance = new DFCDreamAddLayout());
			}
		}

		/// <summary>
		/// True when a bound view model has a non-blank description or due value, or a category
		/// other than "General". False when no view model is bound.
		/// </summary>
		public bool Updated
		{
			get
			{
                DFAItemViewModel viewModel = BindingContext as DFAItemViewModel;

				if (viewModel == null)
				{
					return false;
				}

				if (!String.IsNullOrWhiteSpace(viewModel.Description))
				{
					return true;
				}

                if (!String.IsNullOrWhiteSpace(viewModel.Due))
				{
					return true;
				}

                if (!viewModel.AbsoluteCategory.Equals("General"))
				{
					return true;
				}

				return false;
			}
		}

		/// <summary>
		/// Returns false and changes nothing when no view model is bound, the description is blank,
		/// or the manager already contains this item. Otherwise it fills in the owner, the "dream"
		/// type and zeroed flags, then stores the item.
		/// </summary>
		public bool SaveChanges()
		{
            DFAItemViewModel viewModel = BindingContext as DFAItemViewModel;

			if (viewModel == null)
			{
				return false;
			}

			if (String.IsNullOrWhiteSpace(viewModel.Description))
			{
				return false;
			}

            if(DFAItemModelManager.Instance.Contains(viewModel.Item))
            {
                DFLog.W("Protect double adding : " + viewModel.Description);
                return false;
            }

            viewModel.Idowner = DFMAuthManager.Instance.DFMUser.Id;
            viewModel.Type = "dream";
            viewModel.Priority = 0;
            viewModel.Favorite = 0;
            viewModel.Accomplished = 0;
            viewModel.Deleted = 0;
            viewModel.Active = 0;

            lock(DFAItemModelManager.Instance)
            {
                // Existing dreams are renumbered 1..n in list order, so three existing dreams get
                // 1, 2 and 3. The new item's priority of 0 stays below every one of them.
                ObservableCollection<DFAItemViewModel> viewModelList = DFAItemViewModelManager.Instance.GetViewModelList("dream");

                if(viewModelList != null && viewModelList.Count > 0)
                {
                    for(int i = 0; i < viewModelList.Count; i++)
                    {
                        viewModelList[i].Priority = i + 1;
                    }
                }

                DFAItemModelManager.Instance.AddItem(viewModel.Item);
                // Writes to the database at once, while the lock is still held.
                DFAItemModelManager.Instance.UpdateDBNow();
            }

			return true;
		}

		/// <summary>
		/// Later children are drawn on top of earlier ones, so the gradient covers the bottom of
		/// the example list. InputTransparent lets touches on the gradient reach the list beneath
		/// it.
		/// </summary>
		private DFCDreamAddLayout()
		{
			BackgroundColor = Color.White;
            BackgroundImage.Source = new FileImageSource{ File = "dreambackground" };
            SetTitle("");

			_descriptionLayout = new DFCDreamDescriptionAddLabelLayout();
			base.Children.Add(_descriptionLayout);
			_dueLayout = new DFCItemDetailDueLayout();
			base.Children.Add(_dueLayout);
			_exampleLayout = new DFCItemAddExampleLayout();
			base.Children.Add(_exampleLayout);

			_bottomGradient = new Image{
				Source = new FileImageSource{File = "listbottomgradient"},
				Aspect = Aspect.Fill,
				InputTransparent = true
			};
			base.Children.Add(_bottomGradient);

			_actionLayout = new DFCItemAddActionLayout();
			_actionLayout.Canceled += OnCanceled;
			_actionLayout.Completed += OnCompleted;
			base.Children.Add(_actionLayout);

			_exampleHeaderLayout = new DFCItemAddExampleHeaderLayout{ Title = PurpleDreamString.Dream_examples_text, IconUri = "editicondreampurple" };
			base.Children.Add(_exampleHeaderLayout);
			_exampleHeaderLayout.CategoryChanged += OnCategoryChanged;
		}

		void OnCompleted(object sender, EventArgs e)
		{
            DFAItemViewModel viewModel = BindingContext as DFAItemViewModel;

			if (viewModel == null)
			{
				return;
			}

			if (SaveChanges())
			{
                DFNFirebaseAnalyticsManager.Instance.SendEvent("df_click_dream_create", "title", viewModel.Description);
				Completed?.Invoke(this, EventArgs.Empty);
			}

			// Runs even when SaveChanges fails, so a blank or duplicate entry closes the page
			// without raising Completed.
			CynenoPageManager.Instance.Pop(this);
		}

		void OnCategoryChanged(object sender, EventArgs e)
		{
			_exampleLayout.DFAUpdate();
		}

		public override bool PressBackButton()
		{
			Cancel();
			// Returning true marks the back press as handled, and Cancel decides whether the page
			// closes.
			return true;
		}

		void OnCanceled(object sender, EventArgs e)
		{
			Cancel();
		}

		public override void OnAppearing()
		{
            DFNFirebaseAnalyticsManager.Instance.SendEvent("df_view_dream_add");
		}

		void Cancel()
		{
			if (Updated)
			{
                CynenoPopupLayout.Instance.DisplayAlert("", LocalString.Cancel_warning, LocalString.Proceed_text, PurpleCommonString.Cancel_text, CancelCallback);
			}
			else
			{
				CynenoPageManager.Instance.Pop(this);
			}
		}

		/// <summary>
		/// The popup reports the user's choice through the sender, and the page is popped only when
		/// Result is true.
		/// </summary>
		void CancelCallback(object sender, EventArgs e)
		{
			CynenoPopupCallbackObject callbackObject = sender as CynenoPopupCallbackObject;

			if (callbackObject == null)
			{
				return;
			}

			if (callbackObject.Result)
			{
				CynenoPageManager.Instance.Pop(this);
			}
		}

		protected override void LayoutChildren(double x, double y, double width, double height)
		{
            SetBackgroundImageRectangle(CynenoDesignItemList.DreamBackgroundImage.RectangleInLayout(x, y));
			_descriptionLayout.Layout(CynenoDesignItemDetail.DetailAddCommonTitleBox.RectangleInLayout(x, y));
            _dueLayout.Layout(CynenoDesignItemDetail.DetailAddDreamDueBox.RectangleInLayout(x, y));
            _exampleHeaderLayout.Layout(CynenoDesignItemDetail.DetailDreamSuggestionsBox.RectangleInLayout(x, y));
            // The example list starts where the suggestions box ends.
            var suggestionExample_Y = CynenoDesignItemDetail.DetailDreamSuggestionsBox.Y + CynenoDesignItemDetail.DetailDreamSuggestionsBox.Height;
            // Its height is the page height minus the gradient's Y, plus the extra scroll height,
            // minus the start. For example, 800 − 150 + 40 − 300 = 390.
            _exampleLayout.Layout(new Rectangle(x, suggestionExample_Y, width, height - CynenoDesignItemDetail.DetailAddDreamBottomGradient.Y + CynenoDesignItemList.ExtraScrollBoxHeight.Value - suggestionExample_Y));
			_bottomGradient.Layout(CynenoDesignItemDetail.DetailAddDreamBottomGradient.RectangleInLayoutFromBottom(x, y, width, height));
            _actionLayout.Layout(CynenoDesignItemDetail.DetailAddAction.RectangleInLayoutFromBottom(x, y, width, height));

			base.LayoutChildren(x, y, width, height);
		}
	}
}
