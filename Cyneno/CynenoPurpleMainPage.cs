/*
 * Hosts the shared main layout in a single lazily created page, with the iOS safe area and the
 * navigation bar turned off, and asks the layout to recompute its rectangle on appearing and on
 * each size change. Deletion is two steps: ConfirmDelete stores the item and opens a popup, and
 * the popup's callback removes that item through the view model manager, syncs the models and
 * refreshes the layout. The edit and overview methods bind an item to a singleton layout and push
 * it, but only under the purple theme. Back presses go to the layout first.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;

namespace Cyneno
{
    public class CynenoPurpleMainPage : ContentPage
    {
        /// <summary>
        /// Created on the first read of Instance and reused afterwards, so every caller shares one
        /// page and its SelectedItem.
        /// </summary>
        private static CynenoPurpleMainPage _instance;
        public static CynenoPurpleMainPage Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new CynenoPurpleMainPage();
                }
                return _instance;
            }
        }

        private CynenoPurpleMainPage()
        {
            On<Xamarin.Forms.PlatformConfiguration.iOS>().SetUseSafeArea(false);
            Xamarin.Forms.NavigationPage.SetHasNavigationBar(this, false);
            Content = CynenoPurpleMainLayout.Instance;
            
            // The layout's rectangle depends on the page size, so it is recomputed whenever that
            // size changes, not only when the page appears.
            SizeChanged += OnSizeChanged;
        }

        void OnSizeChanged(object sender, EventArgs e) {
            CynenoPurpleMainLayout.Instance.UpdateRectangle();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            CynenoPurpleMainLayout.Instance.UpdateRectangle();
        }

        /// <summary>
        /// Carries the item from ConfirmDelete to OnConfirmDelete; a second ConfirmDelete before
        /// the popup is answered replaces it.
        /// </summary>
        private DFAItemViewModel SelectedItem
        {
            get;
            set;
        }

        public void ConfirmDelete(DFAItemViewModel item)
        {
            if (item == null)
                return;
            SelectedItem = item;
            string description = DFCStringService.TruncateString(item.Description);
            // Only a dream gets the checkbox; its state returns as CheckBoxResult and decides
            // whether the dream's habits and tasks are deleted too.
            if (item.ViewType == "dream")
                CynenoPopupLayout.Instance.DisplayAlertWithCheckBox("", "\"" + description + "\" " + Localization.LocalString.delete_message, Localization.LocalString.delete_confirm_text, ThemePurple.PurpleCommonString.Cancel_text, Localization.LocalString.Delete_related_items_text, OnConfirmDelete);
            else
                CynenoPopupLayout.Instance.DisplayAlert("", "\"" + description + "\" " + Localization.LocalString.delete_message, Localization.LocalString.delete_confirm_text, ThemePurple.PurpleCommonString.Cancel_text, OnConfirmDelete);
        }

        void OnConfirmDelete(object sender, EventArgs e)
        {
            // Any sender other than a popup callback object is ignored.
            if(! (sender is CynenoPopupCallbackObject callback))
                return;

            // A confirmed answer with no stored item does nothing.
            if (callback.Result && SelectedItem != null)
            {
                if (SelectedItem.Type == "dream")
                {
                    if(callback.CheckBoxResult)
                    {
                        // Related items are found by the dream's Id, and each is flagged Deleted =
                        // 1 before it is removed.
                        foreach(var viewModel in DFAItemViewModelManager.Instance.GetViewModelList("habit", SelectedItem.Id))
                        {
                            viewModel.Deleted = 1;
                            DFAItemViewModelManager.Instance.Remove(viewModel);
                        }
                        foreach(var viewModel in DFAItemViewModelManager.Instance.GetViewModelList("task", SelectedItem.Id))
                        {
                            viewModel.Deleted = 1;
                            DFAItemViewModelManager.Instance.Remove(viewModel);
                        }
                    }

                    // Milestones of the dream are removed whether or not the checkbox was ticked.
                    foreach(var viewModel in DFAItemViewModelManager.Instance.GetViewModelList("milestone", SelectedItem.Id))
                    {
                        viewModel.Deleted = 1;
                        DFAItemViewModelManager.Instance.Remove(viewModel);
                    }
                }
                SelectedItem.Deleted = 1;
                DFAItemViewModel dreamViewModel = null;
                if (SelectedItem.Type == "milestone")
                {
                    // The parent dream is looked up by Iditem before the milestone is removed, so
                    // it can be updated after the sync.
                    dreamViewModel = DFAItemViewModelManager.Instance.GetViewModelById("dream", SelectedItem.Iditem);
                }
                DFAItemViewModelManager.Instance.Remove(SelectedItem);
                // Runs once, after every Remove call above.
                DFAItemModelManager.Instance.SyncViewModels();

                if (SelectedItem.Type == "milestone" && dreamViewModel != null)
                    dreamViewModel.Progress = -1;

                CynenoPurpleMainLayout.Instance.RefreshLayout();
            }

            else if (!callback.Result)
            {
                // Cancelling also refreshes the layout.
                CynenoPurpleMainLayout.Instance.RefreshLayout();
            }
        }

        /// <summary>
        /// The caller's handler receives the popup result directly; SelectedItem is not touched.
        /// </summary>
        public void ConfirmDialog(string message, string confirm, EventHandler callback)
        {
            CynenoPopupLayout.Instance.DisplayAlert("", message, confirm, ThemePurple.PurpleCommonString.Cancel_text, callback);
        }

        public void EditHabit(DFAItemViewModel item)
        {
            // Under any other theme this call does nothing.
            if (CynenoThemeSetting.Theme == CynenoThemeSetting.CynenoTheme.Purple)
            {
                // Clearing the context first makes the bindings re-evaluate even when the same
                // item is bound again.
                DFCHabitEditLayout.Instance.BindingContext = null;
                DFCHabitEditLayout.Instance.BindingContext = item;
                CynenoPageManager.Instance.Push(DFCHabitEditLayout.Instance);
            }
        }

        protected override bool OnBackButtonPressed() {
            // The layout gets the first chance; a true result consumes the back press.
            IPressBackButton layout = CynenoPurpleMainLayout.Instance;
            if (layout.PressBackButton())
                return true;
            return base.OnBackButtonPressed();
        }

        public void EditTask(DFAItemViewModel item)
        {
            if (CynenoThemeSetting.Theme == CynenoThemeSetting.CynenoTheme.Purple)
            {
                DFCTaskEditLayout.Instance.BindingContext = null;
                DFCTaskEditLayout.Instance.BindingContext = item;
                CynenoPageManager.Instance.Push(DFCTaskEditLayout.Instance);
            }            
        }

        public void EditDream(DFAItemViewModel item) {
            if (CynenoThemeSetting.Theme == CynenoThemeSetting.CynenoTheme.Purple) {
                DFCDreamEditLayout.Instance.BindingContext = null;
                DFCDreamEditLayout.Instance.BindingContext = item;
                CynenoPageManager.Instance.Push(DFCDreamEditLayout.Instance);
            }
        }

        public void OpenWizardGoalSetOverview(Modules.Data.DFMDataWizardItemViewModel viewModel) {
            if (CynenoThemeSetting.Theme == CynenoThemeSetting.CynenoTheme.Purple) {
                // Unlike the edit methods, the context is assigned without being cleared first.
                DFCGoalSetOverviewLayout.Instance.BindingContext = viewModel;
                CynenoPageManager.Instance.Push(DFCGoalSetOverviewLayout.Instance);
            }
        }


        public void OnSwipeRight() {
            // A right swipe pops the layout's current view, passing null.
            CynenoPurpleMainLayout.Instance.PopLayout(null);
        }
    }
}
