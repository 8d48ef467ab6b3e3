/*
 * Lists a goal set's related items of one type as bullet labels under a section title picked from
 * that type. Each time the binding changes, it empties and hides the list and loads the items for
 * the new goal set. It drops them if the binding moved on meanwhile, and shows the section only
 * when at least one item came back.
 */
using Cyneno.Localization;
using Cyneno.Modules.Data;
using Xamarin.Forms;

namespace Cyneno
{
    /// <summary>
    /// Overview section listing the goal set's milestones, habits or tasks (by type); hidden when
    /// the goal set has none of them.
    /// </summary>
    public class DFCWizardRelatedItemsOverviewLayout : DFCGoalSetOverviewSectionLayout
    {
        private readonly string _type;
        private readonly StackLayout _itemStackLayout;

        /// <summary>
        /// The same stack goes to the base and into a field, so items added later appear in the
        /// section's body.
        /// </summary>
        public DFCWizardRelatedItemsOverviewLayout(string type)
            : this(type, new StackLayout { Spacing = CynenoDesignItemDetail.DreamSubItemMarginVerticalSmall.Value })
        {
        }

        private DFCWizardRelatedItemsOverviewLayout(string type, StackLayout itemStackLayout)
            // No resource names milestones.
            : base(type == DFConstants.ITEMTYPE_HABIT ? LocalString.Habit_text : type == DFConstants.ITEMTYPE_TASK ? LocalString.Task_text : "Milestone", itemStackLayout)
        {
            _type = type;
            _itemStackLayout = itemStackLayout;
            IsVisible = false;
        }

        protected override async void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            var viewModel = BindingContext as DFMDataWizardItemViewModel;
            // Clearing and hiding first keeps the previous goal set's items from showing while the
            // new ones load.
            _itemStackLayout.Children.Clear();
            IsVisible = false;
            if (viewModel == null)
            {
                return;
            }

            var items = await DFDWizardItemManager.Instance.GetRelatedWizardItemViewModelList(viewModel, _type);
            // Another goal set may have been bound while the list loaded.
            if (BindingContext != viewModel)
            {
                return;
            }
            foreach (var item in items)
            {
                var text = "\u2022 " + item.Description;
                // Only habits get repeat days; for other types the empty string leaves the text
                // without brackets, giving "• description" rather than "• description (days)".
                var repeatDays = _type == DFConstants.ITEMTYPE_HABIT ? DFCStringService.GenerateRepeatDaysString(item.Dayofweek) : "";
                _itemStackLayout.Children.Add(new Label
                {
                    Text = repeatDays == "" ? text : $"{text} ({repeatDays})",
                    TextColor = DFTheme.ColorListDarkText,
                    FontFamily = DFUtility.GetRubikFontFamilyLight(),
                    FontSize = CynenoDesignStats.StatsTaskCompletedDescriptionLabelFontSize.Value,
                    LineHeight = CynenoDesignStats.StatsTaskCompletedDescriptionLabelLineHeight
                });
            }
            IsVisible = items.Count > 0;
        }
    }
}
