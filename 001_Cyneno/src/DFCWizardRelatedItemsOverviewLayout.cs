using Cyneno.Localization;
using Cyneno.Modules.Data;
using Xamarin.Forms;

namespace Cyneno
{
    /// <summary>
    /// Overview section listing the goal set's milestones, habits or tasks (by type); hidden when
    /// the goal set has none of them.
    /// </summary>
    public class DFCWizardRelatedItemsOverviewLayout : DFALayout
    {
        private readonly string _type;
        private readonly Frame _card;
        private readonly StackLayout _itemStackLayout;

        public DFCWizardRelatedItemsOverviewLayout(string type)
        {
            _type = type;
            IsVisible = false;

            _itemStackLayout = new StackLayout { Spacing = CynenoDesignItemDetail.DreamSubItemMarginVerticalSmall.Value };
            _card = new Frame
            {
                BackgroundColor = Color.White,
                HasShadow = false,
                CornerRadius = (float)CynenoDesignOverview.DetailOverviewHeaderCornerRadius.Value,
                Padding = CynenoDesignOverview.DetailOverviewMarginHorizontal.Value,
                Content = new StackLayout
                {
                    Children =
                    {
                        new Label
                        {
                            // No resource names milestones.
                            Text = type == DFConstants.ITEMTYPE_HABIT ? LocalString.Habit_text : type == DFConstants.ITEMTYPE_TASK ? LocalString.Task_text : "Milestone",
                            TextColor = DFTheme.ColorItemLightGrayText,
                            FontFamily = DFUtility.GetRubikFontFamilyMedium(),
                            FontSize = CynenoDesignOneTap.CategoryLabelFontSize.Value
                        },
                        _itemStackLayout
                    }
                }
            };
            Children.Add(_card);
        }

        protected override async void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            var viewModel = BindingContext as DFMDataWizardItemViewModel;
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

        protected override SizeRequest OnMeasure(double widthConstraint, double heightConstraint)
            => _card.Measure(widthConstraint, heightConstraint);

        protected override void LayoutChildren(double x, double y, double width, double height)
            => _card.Layout(new Rectangle(x, y, width, height));
    }
}
