using System;
using System.Linq;
using Cyneno.Localization;
using Cyneno.ThemePurple;
using Xamarin.Forms;

namespace Cyneno
{
    /// <summary>
    /// Edit-mode bar of the dream list: select all, and delete the selected dreams after a
    /// confirmation whose checkbox also deletes their habits and tasks.
    /// </summary>
    public class DFCDreamEditTabbarLayout : DFALayout
    {
        private readonly Label _selectAllLabel;
        private readonly Label _deleteLabel;

        public DFAItemListView ItemListView { get; set; }

        public DFCDreamEditTabbarLayout()
        {
            BackgroundColor = Color.White;
            _selectAllLabel = NewTab(LocalString.Select_all_text, OnTapSelectAll);
            _deleteLabel = NewTab(LocalString.delete_confirm_text, OnTapDelete);
        }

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
            if (ItemListView == null || DFAItemViewModelManager.Instance.GetSelectedViewModelCount(ItemListView.ViewType) == 0)
            {
                return;
            }
            CynenoPurpleMainLayout.Instance.DisplayAlertWithCheckBox("", LocalString.Delete_all_message,
                LocalString.delete_confirm_text, PurpleCommonString.Cancel_text,
                LocalString.Delete_related_items_text, OnDeleteConfirmed);
        }

        /// <summary>
        /// As a single dream's delete: the checkbox adds its habits and tasks, its milestones
        /// always go with it.
        /// </summary>
        private void OnDeleteConfirmed(object sender, EventArgs e)
        {
            if (!(sender is CynenoPopupCallbackObject callback) || !callback.Result || ItemListView == null)
            {
                return;
            }
            var manager = DFAItemViewModelManager.Instance;
            foreach (var dream in manager.GetSelectedViewModelList(ItemListView.ViewType).ToList())
            {
                var related = manager.GetViewModelList(DFConstants.ITEMTYPE_MILESTONE, dream.Id).ToList();
                if (callback.CheckBoxResult)
                {
                    related.AddRange(manager.GetViewModelList(DFConstants.ITEMTYPE_HABIT, dream.Id));
                    related.AddRange(manager.GetViewModelList(DFConstants.ITEMTYPE_TASK, dream.Id));
                }
                foreach (var viewModel in related)
                {
                    viewModel.Deleted = 1;
                    manager.Remove(viewModel);
                }
                dream.Deleted = 1;
                manager.Remove(dream);
            }
            ItemListView.DFASource = manager.GetVisibleViewModelList(ItemListView.ViewType);
        }

        protected override void LayoutChildren(double x, double y, double width, double height)
        {
            _selectAllLabel.Layout(new Rectangle(x, y, width * 0.5, height));
            _deleteLabel.Layout(new Rectangle(x + width * 0.5, y, width * 0.5, height));
        }
    }
}
