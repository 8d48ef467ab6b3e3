/*
 * The task list screen, a single shared instance built on the drag-and-drop list layout. A text
 * box at the top creates tasks through OnNewTask, which checks two count limits, builds a new
 * item, renumbers existing priorities, then adds, saves and refreshes. Sort and filter events from
 * the bottom tab bar rebuild the list source. OnEditStart and OnEditCancel swap which controls are
 * visible and set the manager's shared Editing flag, which LayoutChildren and PressBackButton both
 * read. OnAppearing reloads the list and always returns the screen to normal mode.
 */
using System;
using System.Collections.ObjectModel;
using Xamarin.Forms;
using Cyneno.Modules.Auth;
using Cyneno.Modules.NotificationTest;
using Cyneno.Modules.Utility;
using Cyneno.Localization;
using Cyneno.ThemePurple;

namespace Cyneno
{
    public class DFCTaskLayout : DFCDragAndDropLayout
    {
        static DFCTaskLayout _instance;
        /// <summary>
        /// Built on first access and reused afterwards, so its state, including edit mode, carries
        /// over between visits.
        /// </summary>
        public static DFCTaskLayout Instance => _instance ?? (_instance = new DFCTaskLayout());

        readonly DFCTaskDescriptionAddLabelLayout _descriptionLayout;
        readonly DFCSortLabelLayout _sortLabel;
        readonly DFCTabBarLayout _tabBarLayout;

        /// <summary>
        /// Not readonly, but assigned only once, in the constructor.
        /// </summary>
        DFCTaskEditTabbarLayout EditTabbarLayout;
        DFCOnOffImageButton SelectAllButton;
        DFALabel EditLabel;
        readonly DFCImageButton _infoButton;

        private DFCTaskLayout()
        {
            BackgroundColor = Color.White;
            BackgroundImage.Source = ImageSource.FromFile("taskbackground");
            SetTitle(LocalString.Task_text);
            SetAddButton(false);

            _descriptionLayout = new DFCTaskDescriptionAddLabelLayout();
            _descriptionLayout.Completed += OnNewTask;
            Children.Add(_descriptionLayout);
            // The list starts from the full task list. OnAppearing later replaces it with the
            // visible list, and RecycleElement reuses row cells while scrolling.
            ItemListView = new DFAItemListView(ListViewCachingStrategy.RecycleElement)
            {
                DFASource = DFAItemViewModelManager.Instance.GetViewModelList("task", null),
                RowHeight = (int)CynenoDesignItem.ItemHeight.Value,
                ViewType = "task"
            };
            // Placed after the assignment, so ItemListView is already set when this runs.
            SetListContent();
            // The sort label starts hidden.
            _sortLabel = new DFCSortLabelLayout(ItemListView.ViewType)
            {
                IsVisible = false
            };
            Children.Add(_sortLabel);
            _sortLabel.SortChanged += OnSortChanged;
            _tabBarLayout = new DFCTabBarLayout(ItemListView.ViewType);
            Children.Add(_tabBarLayout);
            // The tab bar's sort change has two handlers, one that reloads the list and one that
            // refreshes the sort label. The label's own sort change only reloads the list.
            _tabBarLayout.SortChanged += OnSortChanged;
            _tabBarLayout.SortChanged += UpdateSortLabel;
            _tabBarLayout.FilterStatusChanged += OnFilterStatusChanged;

            // Shares the same list view and stays hidden until edit mode.
            EditTabbarLayout = new DFCTaskEditTabbarLayout()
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
                VerticalTextAlignment = TextAlignment.Center
            };
            Children.Add(EditLabel);

            _infoButton = new DFCImageButton
            {
                Source = "iconinfowhite",
                Padding = CynenoDesignItemList.InfoButtonPadding.Value
            };
            Children.Add(_infoButton);
            _infoButton.Clicked += OnInfoClicked;
        }

        void UpdateSortLabel(object sender, EventArgs e)
        {
            _sortLabel.DFAUpdate();
        }

        /// <summary>
        /// Filter and sort changes both replace the list source with the manager's visible list for
        /// this view type.
        /// </summary>
        void OnFilterStatusChanged(object sender, EventArgs e)
        {
            if (ItemListView == null)
                return;
            ItemListView.DFASource = DFAItemViewModelManager.Instance.GetVisibleViewModelList(ItemListView.ViewType);
        }

        void OnSortChanged(object sender, EventArgs e)
        {
            if (ItemListView == null)
                return;
            ItemListView.DFASource = DFAItemViewModelManager.Instance.GetVisibleViewModelList(ItemListView.ViewType);
        }

        void OnInfoClicked(object sender, EventArgs e)
        {
            DFNFirebaseAnalyticsManager.Instance
                                       .SendEvent("df_click_task_list_info");
            CynenoPurpleMainLayout.Instance
                                     .DisplayScrollDialogWithFormattedText(DFCStringService.InfoTaskFormattedString);

        }

        /// <summary>
        /// Reads the button's status after it has changed. On selects every item of this view type;
        /// off clears every selection.
        /// </summary>
        void OnSelectAll(object sender, EventArgs e)
        {
            if (ItemListView == null)
                return;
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
        /// Switches the controls to edit mode before the base handler runs.
        /// </summary>
        protected override void OnTapEditButton(object sender, EventArgs e)
        {
            OnEditStart(sender, e);
            base.OnTapEditButton(sender, e);
        }

        /// <summary>
        /// Hides the tab bar, the add box and the info button, and shows the edit tab bar,
        /// select-all button and edit label. It also clears the title and disables the back button.
        /// The shared Editing flag moves the list top in LayoutChildren and makes the back key
        /// leave edit mode.
        /// </summary>
        public void OnEditStart(object sender, EventArgs e)
        {
            _tabBarLayout.IsVisible = false;
            EditTabbarLayout.IsVisible = true;
            _descriptionLayout.IsVisible = false;
            SetTitle("");
            EnableBackButton = false;

            SelectAllButton.IsVisible = true;
            EditLabel.IsVisible = true;

            _infoButton.IsVisible = false;

            DFAItemViewModelManager.Instance.Editing = true;

            // The Done button, which calls OnEditCancel, is offered only when the list's view type
            // is "task".
            if (ItemListView != null && ItemListView.ViewType == "task")
                EnableRightButtonLabel(LocalString.Done_text, OnEditCancel);

            // Clears any earlier selection so edit mode starts with nothing selected.
            DFAItemViewModelManager.Instance.UnSelectAll();

        }

        /// <summary>
        /// Blank or null text is ignored. Otherwise the task is created only if both limits have
        /// room. For example, with a current limit of 100 and 100 unfinished tasks, 100 &gt;= 100
        /// shows the dialog and returns.
        /// </summary>
        async void OnNewTask(object sender, DFCTextEventArgs e)
        {
            if (string.IsNullOrWhiteSpace(e?.Text))
                return;
            if (DFAItemHistoryManager.Instance.NumTaskToDo() >= DFConstants.MaximumCurrentTaskCount)
            {
                CynenoPurpleMainLayout.Instance
                                         .DisplaySimpleDialog(
                                             string.Format("Oops, the number of tasks has reached its limit. You can only create up to {0} tasks excluding completed tasks.", DFConstants.MaximumCurrentTaskCount)
                                         );

                return;
            }
            // The second limit counts all tasks, including completed ones.
            if (DFAItemHistoryManager.Instance.NumTask(null) >= DFConstants.MaximumTotalTaskCount)
            {
                CynenoPurpleMainLayout.Instance
                                         .DisplaySimpleDialog(
                                             string.Format("Oops, the number of tasks has reached its limit. You can only create up to {0} total tasks.", DFConstants.MaximumTotalTaskCount)
                                         );

                return;
            }
            // The new task gets a temporary ID, priority 0, the "General" category, and zero for
            // every flag.
            var item = new DFAItemModel
            {
                Idowner = DFMAuthManager.Instance.DFMUser.Id,
                Type = "task",
                Priority = 0,
                Description = e.Text,
                Favorite = 0,
                Accomplished = 0,
                Deleted = 0,
                Active = 0,
                TempID = DFUtility.GetTempID(),
                TemporaryID = true,
                Category = "General",

            };
            DFNFirebaseAnalyticsManager.Instance
                                       .SendEvent("df_click_task_create", "title", item.Description);

            // An item that the model manager already contains is logged and dropped instead of
            // being added twice.
            if (DFAItemModelManager.Instance.Contains(item))
            {
                DFLog.W("Protect double adding task : " + item.Description);
                return;
            }
            // Locks on the shared view-model manager instance, so this renumbering and insert
            // cannot overlap other code that locks the same object.
            lock (DFAItemViewModelManager.Instance)
            {
                ObservableCollection<DFAItemViewModel> currentTasks =
                    DFAItemViewModelManager.Instance.GetViewModelList("task", null);
                if (currentTasks != null && currentTasks.Count > 0)
                {
                    // Existing tasks are numbered 1 to n in their current list order, leaving
                    // priority 0 to the new task alone. For example, three tasks get 1, 2 and 3,
                    // and the new one keeps 0.
                    for (var i = 0; i < currentTasks.Count; i++)
                    {
                        currentTasks[i].Priority = i + 1;
                    }
                }
                DFAItemModelManager.Instance.AddItem(item);
                // Saves to the database at once, before history is updated and the layout is
                // refreshed.
                DFAItemModelManager.Instance.UpdateDBNow();
                DFAItemHistoryManager.Instance.ProcessItemAdded(item);
                CynenoPurpleMainLayout.Instance.RefreshLayout();

                ScrollToTop(false);
            }
            await System.Threading.Tasks.Task.CompletedTask;

        }

        public override void OnAppearing()
        {
            DFNFirebaseAnalyticsManager.Instance.SendEvent("df_view_task_list");
            // View status is reset before the visible list is read, so the new source reflects the
            // reset.
            DFAItemViewModelManager.Instance.ResetViewStatus();
            ItemListView.DFASource = DFAItemViewModelManager.Instance.GetVisibleViewModelList("task");
            _tabBarLayout.OnAppearing();
            _sortLabel.OnAppearing();

            // Called with null arguments, so the shared instance always appears in normal mode
            // even if it was left editing.
            OnEditCancel(null, null);
        }

        /// <summary>
        /// Mirrors OnEditStart: it restores the tab bar, add box, info button, title and back
        /// button, and hides the edit controls. It also clears the Editing flag and removes the
        /// Done button.
        /// </summary>
        public void OnEditCancel(object sender, EventArgs e)
        {
            _tabBarLayout.IsVisible = true;
            EditTabbarLayout.IsVisible = false;
            _infoButton.IsVisible = true;
            DFAItemViewModelManager.Instance.Editing = false;
            _descriptionLayout.IsVisible = true;
            SetTitle(LocalString.Task_text);
            EnableBackButton = true;

            SelectAllButton.IsVisible = false;
            EditLabel.IsVisible = false;
            // Sets the select-all toggle back to off through StatusWithEvent rather than Status.
            SelectAllButton.StatusWithEvent = false;

            DisableRightButtonLabel();
        }

        public override bool PressBackButton()
        {
            // While editing, the back key only leaves edit mode and returns true to mark the press
            // as handled. Otherwise the base class handles it.
            if (DFAItemViewModelManager.Instance.Editing)
            {
                OnEditCancel(this, EventArgs.Empty);
                return true;
            }
            return base.PressBackButton();
        }

        protected override void LayoutChildren(double x, double y, double width, double height)
        {
            _descriptionLayout.Layout(CynenoDesignItemList.ListAddTaskBox.RectangleInLayout(x, y));
            SetBackgroundImageRectangle(CynenoDesignItemList.TaskBackgroundImage.RectangleInLayout(x, y));
            // The list's top depends on edit mode: ListTaskEditY while editing, ListTaskY
            // otherwise. Its height loses that offset plus the bottom gradient. For example, with
            // a height of 1000, ListTaskY of 200 and a gradient of 100, the list is 700 tall and
            // starts at y + 200.
            SetListLayout(DFAItemViewModelManager.Instance.Editing
                              ? new Rectangle(x, y + CynenoDesignItemList.ListTaskEditY.Value, width,
                                              height - CynenoDesignItemList.ListTaskEditY.Value - CynenoDesignItemList.BottomGradientHeight.Value)
                              : new Rectangle(x, y + CynenoDesignItemList.ListTaskY.Value, width,
                                              height - CynenoDesignItemList.ListTaskY.Value - CynenoDesignItemList.BottomGradientHeight.Value));
            _sortLabel.Layout(CynenoDesignItemList.ListBottomSortIndicator.RectangleInLayoutFromBottom(x, y, width, height));
            // Both tab bars get the same rectangle, and the edit toggles keep exactly one of them
            // visible.
            _tabBarLayout.Layout(CynenoDesignItemList.ListBottomTabbar.RectangleInLayoutFromBottom(x, y, width, height));
            EditTabbarLayout.Layout(CynenoDesignItemList.ListBottomTabbar.RectangleInLayoutFromBottom(x, y, width, height));
            SelectAllButton.Layout(CynenoDesignItemList.SelectAllButton.RectangleInLayout(x, y));
            EditLabel.Layout(CynenoDesignItemList.EditLabel.RectangleInLayout(x, y));
            _infoButton.Layout(CynenoDesignItemList.InfoButtonTask.RectangleInLayout(x, y));

            base.LayoutChildren(x, y, width, height);
        }
    }
}
