/*
 * Shows the list of dreams on a drag-and-drop list base, as one lazily created shared instance. A
 * bottom tab bar changes sort and filter, and each change re-queries the visible dream list from
 * the item view model manager. Edit mode swaps the tab bar for an edit tab bar, shows a select-all
 * toggle and an edit label, and is tracked through the manager's Editing flag. OnAppearing and the
 * back press both use that flag to leave edit mode. Adding is refused past two count limits;
 * otherwise a new temporary dream is bound to the shared add page.
 */
using System;
using Cyneno.Localization;
using Cyneno.Modules.Auth;
using Xamarin.Forms;

namespace Cyneno
{
    public class DFCDreamLayout : DFCDragAndDropLayout
    {
        private static DFCDreamLayout _instance;
        private readonly DFCSortLabelLayout _sortLabel;
        private readonly DFCTabBarLayout _tabBarLayout;
        private DFCDreamEditTabbarLayout EditTabbarLayout;
        private DFCOnOffImageButton SelectAllButton;
        private DFALabel EditLabel;
        private readonly DFCImageButton _infoButton;
        private readonly DFCDreamAddTooltipLayout _addTooltipLayout;

        /// <summary>
        /// Lazily creates the single shared instance; the constructor is private.
        /// </summary>
        public static DFCDreamLayout Instance => _instance ?? (_instance = new DFCDreamLayout());
        private DFCDreamLayout()
        {
            BackgroundColor = Color.White;
            BackgroundImage.Source = "dreambackground";
            AddButtonUri = "dreamaddicon";
            SetTitle(LocalString.Dream_text);

            // The row height comes from the design value cast to int, so any fractional part is
            // dropped (72.6 becomes 72).
            ItemListView = new DFAItemListView(ListViewCachingStrategy.RecycleElement)
            {
                DFASource = DFAItemViewModelManager.Instance.GetViewModelList("dream"),
                RowHeight = (int)CynenoDesignItem.ItemHeight.Value,
                ViewType = "dream"
            };

            SetListContent();

            // Starts hidden; its text is refreshed through UpdateSortLabel whenever the tab bar's
            // sort changes.
            _sortLabel = new DFCSortLabelLayout(ItemListView.ViewType) { IsVisible = false };
            Children.Add(_sortLabel);
            _sortLabel.SortChanged += OnSortChanged;

            _tabBarLayout = new DFCTabBarLayout(ItemListView.ViewType);
            Children.Add(_tabBarLayout);
            // Handlers run in subscription order, so the list is re-queried before the sort label
            // updates.
            _tabBarLayout.SortChanged += OnSortChanged;
            _tabBarLayout.SortChanged += UpdateSortLabel;
            _tabBarLayout.FilterStatusChanged += OnFilterStatusChanged;

            EditTabbarLayout = new DFCDreamEditTabbarLayout
            {
                ItemListView = ItemListView,
                IsVisible = false
            };
            Children.Add(EditTabbarLayout);
            SelectAllButton = new DFCOnOffImageButton(false)
            {
                ImageOnUri = "iconselectall",
                ImageOffUri = "iconselectoff",
                Padding = new Thickness(CynenoDesignItemList.SelectAllButtonPadding.Value)
            };
            SelectAllButton.StatusChanged += OnSelectAll;
            Children.Add(SelectAllButton);

            EditLabel = new DFALabel
            {
                FontFamily = DFUtility.GetFontFamilyBold(),
                FontSize = CynenoDesignItemList.EditLabelFontSize.Value,
                Text = LocalString.Edit_text,
                TextColor = DFTheme.ColorLightText,
                HorizontalTextAlignment = TextAlignment.Start,
                VerticalTextAlignment = TextAlignment.Center,
            };
            Children.Add(EditLabel);

            // Both pages are single shared instances, and this subscription is made once in the
            // constructor, so the list scrolls to the top after each completed add.
            DFCDreamAddLayout.Instance.Completed += OnCompleted;

            _infoButton = new DFCImageButton
            {
                Source = "iconinfowhite",
                Padding = CynenoDesignItemList.InfoButtonPadding.Value,
            };
            Children.Add(_infoButton);
            _infoButton.Clicked += OnInfoClicked;

            _addTooltipLayout = new DFCDreamAddTooltipLayout();
            Children.Add(_addTooltipLayout);
        }
        private void UpdateSortLabel(object sender, EventArgs e)
        {
            _sortLabel.DFAUpdate();
        }
        /// <summary>
        /// Rebuilds the source from the manager's visible list for this view type, the same
        /// re-query OnSortChanged performs.
        /// </summary>
        private void OnFilterStatusChanged(object sender, EventArgs e)
        {
            if (ItemListView == null)
            {
                return;
            }
            ItemListView.DFASource = DFAItemViewModelManager.Instance.GetVisibleViewModelList(ItemListView.ViewType);
        }

        private void OnCompleted(object sender, EventArgs e)
        {
            ScrollToTop(false);
        }

        private void OnInfoClicked(object sender, EventArgs e)
        {
            DFNFirebaseAnalyticsManager.Instance.SendEvent("df_click_dream_list_info");
            CynenoPurpleMainLayout.Instance.DisplayScrollDialogWithFormattedText(DFCStringService.InfoDreamFormattedString);
        }
        private void OnSortChanged(object sender, EventArgs e)
        {
            if (ItemListView == null)
            {
                return;
            }
            ItemListView.DFASource = DFAItemViewModelManager.Instance.GetVisibleViewModelList(ItemListView.ViewType);
        }

        /// <summary>
        /// Reads the toggle's Status after the change. On, it selects every item of this list's
        /// view type; off, it calls UnSelectAll, which takes no type.
        /// </summary>
        private void OnSelectAll(object sender, EventArgs e)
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

        /// <summary>
        /// The edit chrome is set up before the base handling runs.
        /// </summary>
        protected override void OnTapEditButton(object sender, EventArgs e)
        {
            OnEditStart(sender, e);
            base.OnTapEditButton(sender, e);
        }

        /// <summary>
        /// The to-do limit is checked before the total limit, and reaching either limit (&gt;=)
        /// blocks the add with a dialog. The new dream has a temporary ID, the current user as
        /// owner, category "General" and all flags at 0. It is pushed to the add page only under
        /// the Purple theme, while base.OnAddClicked runs in every case that passes both limits.
        /// </summary>
        protected override void OnAddClicked(object sender, EventArgs e)
        {
            if (DFAItemHistoryManager.Instance.NumDreamToDo() >= DFConstants.MaximumCurrentDreamCount)
            {
                CynenoPurpleMainLayout.Instance.DisplaySimpleDialog($"Oops, the number of dreams has reached its limit. You can only create up to {DFConstants.MaximumCurrentDreamCount} dreams excluding achieved dreams.");
                return;
            }

            if (DFAItemHistoryManager.Instance.NumDreamTotal() >= DFConstants.MaximumTotalDreamCount)
            {
                CynenoPurpleMainLayout.Instance.DisplaySimpleDialog($"Oops, the number of dreams has reached its limit. You can only create up to {DFConstants.MaximumTotalDreamCount} total dreams.");
                return;
            }

            var item = new DFAItemViewModel(new DFAItemModel
            {
                Idowner = DFMAuthManager.Instance.DFMUser.Id,
                Type = "dream",
                Priority = 0,
                Favorite = 0,
                Accomplished = 0,
                Deleted = 0,
                Active = 0,
                TempID = DFUtility.GetTempID(),
                TemporaryID = true,
                Category = "General",
            });

            if (CynenoThemeSetting.Theme == CynenoThemeSetting.CynenoTheme.Purple)
            {
                DFCDreamAddLayout.Instance.BindingContext = item;
                CynenoPageManager.Instance.Push(DFCDreamAddLayout.Instance);
            }
            base.OnAddClicked(sender, e);
        }
        /// <summary>
        /// Hides the normal tab bar, title, back and info buttons and shows the edit controls. It
        /// sets the manager's Editing flag, and when the list's ViewType is "dream" it wires the
        /// right button's Done label to OnEditCancel. It clears any earlier selection last.
        /// </summary>
        public void OnEditStart(object sender, EventArgs e)
        {
            _tabBarLayout.IsVisible = false;
            EditTabbarLayout.IsVisible = true;
            SetTitle("");
            EnableBackButton = false;
            SelectAllButton.IsVisible = true;
            EditLabel.IsVisible = true;
            _infoButton.IsVisible = false;
            DFAItemViewModelManager.Instance.Editing = true;
            if (ItemListView != null && ItemListView.ViewType == "dream")
            {
                EnableRightButtonLabel(LocalString.Done_text, OnEditCancel);
            }

            DFAItemViewModelManager.Instance.UnSelectAll();
        }
        /// <summary>
        /// Reverses everything OnEditStart changed and turns the select-all toggle off through
        /// StatusWithEvent.
        /// </summary>
        public void OnEditCancel(object sender, EventArgs e)
        {
            _tabBarLayout.IsVisible = true;
            EditTabbarLayout.IsVisible = false;
            _infoButton.IsVisible = true;
            DFAItemViewModelManager.Instance.Editing = false;
            SetTitle(LocalString.Dream_text);
            EnableBackButton = true;
            SelectAllButton.IsVisible = false;
            EditLabel.IsVisible = false;
            SelectAllButton.StatusWithEvent = false;

            DisableRightButtonLabel();


        }

        /// <summary>
        /// Resets the manager's view status, reloads the visible dreams and refreshes the bottom
        /// controls and tooltip. It always finishes by leaving edit mode, so the page reappears in
        /// its normal state.
        /// </summary>
        public override void OnAppearing()
        {
            DFNFirebaseAnalyticsManager.Instance.SendEvent("df_view_dream_list");
            DFAItemViewModelManager.Instance.ResetViewStatus();
            ItemListView.DFASource = DFAItemViewModelManager.Instance.GetVisibleViewModelList("dream");
            _tabBarLayout.OnAppearing();
            _sortLabel.OnAppearing();
            _addTooltipLayout.OnAppearing();

            OnEditCancel(this, EventArgs.Empty);
        }
        /// <summary>
        /// In edit mode the back press only exits edit mode and is consumed; otherwise the base
        /// class decides.
        /// </summary>
        public override bool PressBackButton()
        {
            if (DFAItemViewModelManager.Instance.Editing)
            {
                OnEditCancel(this, EventArgs.Empty);
                return true;
            }
            return base.PressBackButton();
        }

        /// <summary>
        /// The list starts at ListDreamY and stops above the bottom gradient height. The tab bar
        /// and edit tab bar share one rectangle, since only one of them is visible at a time. The
        /// base class lays out its own children last.
        /// </summary>
        protected override void LayoutChildren(double x, double y, double width, double height)
        {
            SetBackgroundImageRectangle(CynenoDesignItemList.DreamBackgroundImage.RectangleInLayout(x, y));

            SetListLayout(new Rectangle(x, y + CynenoDesignItemList.ListDreamY.Value, width, height - CynenoDesignItemList.ListDreamY.Value - CynenoDesignItemList.BottomGradientHeight.Value));

            _sortLabel.Layout(CynenoDesignItemList.ListBottomSortIndicator.RectangleInLayoutFromBottom(x, y, width, height));
            _tabBarLayout.Layout(CynenoDesignItemList.ListBottomTabbar.RectangleInLayoutFromBottom(x, y, width, height));
            EditTabbarLayout.Layout(CynenoDesignItemList.ListBottomTabbar.RectangleInLayoutFromBottom(x, y, width, height));

            SelectAllButton.Layout(CynenoDesignItemList.SelectAllButton.RectangleInLayout(x, y));
            EditLabel.Layout(CynenoDesignItemList.EditLabel.RectangleInLayout(x, y));

            _infoButton.Layout(CynenoDesignItemList.InfoButtonDream.RectangleInLayout(x, y));
            _addTooltipLayout.Layout(CynenoDesignItemList.DreamAddTooltip.RectangleInLayout(x, y));
            base.LayoutChildren(x, y, width, height);

        }

    }
}
