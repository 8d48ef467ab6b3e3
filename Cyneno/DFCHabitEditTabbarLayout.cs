/*
 * Two-tab edit bar for item lists: the left half selects all and the right half deletes the
 * selection. Both tabs act on the ViewType of ItemListView, which the owner must set; while it is
 * null, taps do nothing. Delete asks for confirmation first. On a positive answer, every selected
 * view model is passed to Delete and the list's DFASource is reloaded. Subclasses change the
 * prompt through ShowDeleteConfirmation and the per-item work through Delete.
 */
using System;
using System.Linq;
using Cyneno.Localization;
using Cyneno.ThemePurple;
using Xamarin.Forms;

namespace Cyneno
{
    /// <summary>
    /// Edit-mode bar of the habit list: select all, and delete the selected habits after a
    /// confirmation. The task and dream lists' bars are built on it.
    /// </summary>
    public class DFCHabitEditTabbarLayout : DFALayout
    {
        private readonly Label _selectAllLabel;
        private readonly Label _deleteLabel;

        /// <summary>
        /// Supplies the view type that select-all and delete work on, and receives the refreshed
        /// source after a delete.
        /// </summary>
        public DFAItemListView ItemListView { get; set; }

        public DFCHabitEditTabbarLayout()
        {
            BackgroundColor = Color.White;
            _selectAllLabel = NewTab(LocalString.Select_all_text, OnTapSelectAll);
            _deleteLabel = NewTab(LocalString.delete_confirm_text, OnTapDelete);
        }

        /// <summary>
        /// Each tab is a centered label with a tap recognizer, added to Children in call order.
        /// </summary>
        private Label NewTab(string text, EventHandler handler)
        {
            var label = new Label
            {
                Text = text,
                FontSize = 14,
                TextColor = DFTheme.ColorListDarkText,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center
            };
            var tap = new TapGestureRecognizer();
            tap.Tapped += handler;
            label.GestureRecognizers.Add(tap);
            Children.Add(label);
            return label;
        }

        private void OnTapSelectAll(object sender, EventArgs e)
        {
            if (ItemListView != null)
            {
                DFAItemViewModelManager.Instance.SelectAll(ItemListView.ViewType);
            }
        }

        private void OnTapDelete(object sender, EventArgs e)
        {
            // With nothing selected, no confirmation is shown at all.
            if (ItemListView == null || DFAItemViewModelManager.Instance.GetSelectedViewModelCount(ItemListView.ViewType) == 0)
            {
                return;
            }
            ShowDeleteConfirmation();
        }

        protected virtual void ShowDeleteConfirmation()
        {
            CynenoPurpleMainLayout.Instance.DisplayAlert("", LocalString.Delete_all_message,
                LocalString.delete_confirm_text, PurpleCommonString.Cancel_text, OnDeleteConfirmed);
        }

        protected void OnDeleteConfirmed(object sender, EventArgs e)
        {
            // Only a CynenoPopupCallbackObject whose Result is true goes on. A cancel or any other
            // sender leaves the selection untouched.
            if (!(sender is CynenoPopupCallbackObject callback) || !callback.Result || ItemListView == null)
            {
                return;
            }
            var manager = DFAItemViewModelManager.Instance;
            // The selection is copied with ToList before the loop, since Delete removes each view
            // model from the manager while the loop runs.
            foreach (var viewModel in manager.GetSelectedViewModelList(ItemListView.ViewType).ToList())
            {
                Delete(viewModel, callback);
            }
            // The source is reset to the manager's visible list so that the removed items leave
            // the screen.
            ItemListView.DFASource = manager.GetVisibleViewModelList(ItemListView.ViewType);
        }

        /// <summary>
        /// The callback is passed so that overrides can use it; the base version ignores it, marks
        /// the item deleted and removes it.
        /// </summary>
        protected virtual void Delete(DFAItemViewModel viewModel, CynenoPopupCallbackObject callback)
        {
            viewModel.Deleted = 1;
            DFAItemViewModelManager.Instance.Remove(viewModel);
        }

        protected override void LayoutChildren(double x, double y, double width, double height)
        {
            // Each tab gets half the width and the full height.
            _selectAllLabel.Layout(new Rectangle(x, y, width * 0.5, height));
            _deleteLabel.Layout(new Rectangle(x + width * 0.5, y, width * 0.5, height));
        }
    }
}
