/*
 * Shows a single shared full-screen overview of one wizard item, taken from the BindingContext. It
 * has a scrollable stack of sections, a header with a back button, and a create button. Tapping
 * create logs an analytics event and hands the bound item to the wizard item manager. When the
 * button's animation ends, a created overlay appears. While that overlay is visible, going back
 * returns to the menu layout. Otherwise back pops only this layout.
 */
using System;
using Xamarin.Forms;

namespace Cyneno
{
    public class DFCGoalSetOverviewLayout : DFALayout, IPressBackButton
    {
        private static DFCGoalSetOverviewLayout _instance;
        /// <summary>
        /// Built on first access, and every caller gets the same object, so the overlay and scroll
        /// state carry over between visits; OnAppearing resets them.
        /// </summary>
        public static DFCGoalSetOverviewLayout Instance
        {
            get
            {
                return _instance ?? (_instance = new DFCGoalSetOverviewLayout());
            }
        }

        private readonly DFCScrollView _contentsScrollView;
        private readonly DFCStackLayout _contentStackLayout;

        private readonly DFCGoalSetOverViewHeaderLayout _headerLayout;
        private readonly DFCGoalSetOverviewDurationLayout _durationLayout;
        private readonly DFCWizardRelatedItemsOverviewLayout _milestoneLayout;
        private readonly DFCWizardRelatedItemsOverviewLayout _habitLayout;
        private readonly DFCWizardRelatedItemsOverviewLayout _taskLayout;
        private readonly DFCGoalSetOverviewNoteLayout _noteLayout;
        private readonly DFCGoalSetOverviewCreateButton _createButton;

        /// <summary>
        /// Stays null until the create button's first AnimationEnded, so every other use goes
        /// through a null check.
        /// </summary>
        private DFCWizardCreatedLayout _wizardCreatedLayout;

        /// <summary>
        /// Child order sets stacking: the scroll view is added first, then the header, then the
        /// button, so the header and button draw over the content.
        /// </summary>
        private DFCGoalSetOverviewLayout()
        {
            BackgroundColor = DFTheme.ColorGoalSetOverviewBackground;

            // Content
            _contentStackLayout = new DFCStackLayout
            {
                Children =
                {
                    (_durationLayout = new DFCGoalSetOverviewDurationLayout
                    {
                        Margin = new Thickness(
                            CynenoDesignOverview.DetailOverviewMarginHorizontal.Value,
                            CynenoDesignOverview.DetailOverviewMarginVertical.Value + CynenoDesignOverview.DetailOverviewHeaderCornerRadius.Value,
                            CynenoDesignOverview.DetailOverviewMarginHorizontal.Value,
                            CynenoDesignOverview.DetailOverviewMarginVertical.Value),
                    }),
                    (_milestoneLayout = new DFCWizardRelatedItemsOverviewLayout("milestone")
                    {
                        Margin = new Thickness(
                            CynenoDesignOverview.DetailOverviewMarginHorizontal.Value,
                            0,
                            CynenoDesignOverview.DetailOverviewMarginHorizontal.Value,
                            CynenoDesignOverview.DetailOverviewMarginVertical.Value),
                    }),
                    (_habitLayout = new DFCWizardRelatedItemsOverviewLayout("habit")
                    {
                        Margin = new Thickness(
                            CynenoDesignOverview.DetailOverviewMarginHorizontal.Value,
                            0,
                            CynenoDesignOverview.DetailOverviewMarginHorizontal.Value,
                            CynenoDesignOverview.DetailOverviewMarginVertical.Value),
                    }),
                    (_taskLayout = new DFCWizardRelatedItemsOverviewLayout("task")
                    {
                        Margin = new Thickness(
                            CynenoDesignOverview.DetailOverviewMarginHorizontal.Value,
                            0,
                            CynenoDesignOverview.DetailOverviewMarginHorizontal.Value,
                            CynenoDesignOverview.DetailOverviewMarginVertical.Value),
                    }),
                    (_noteLayout = new DFCGoalSetOverviewNoteLayout
                    {
                        Margin = new Thickness(
                            CynenoDesignOverview.DetailOverviewMarginHorizontal.Value,
                            0,
                            CynenoDesignOverview.DetailOverviewMarginHorizontal.Value,
                            CynenoDesignOverview.DetailOverviewMarginBottom.Value),
                    }),
                }
            };
            // The duration section's top margin adds the header corner radius, which offsets the
            // overlap that LayoutChildren gives the scroll view under the header.
            _contentsScrollView = new DFCScrollView
            {
                IsOverScrollEnabledOnAndroid = false,
                Content = _contentStackLayout
            };
            Children.Add(_contentsScrollView);

            // Back button
            _headerLayout = new DFCGoalSetOverViewHeaderLayout();
            Children.Add(_headerLayout);
            // The header back tap runs the same handler as the hardware back button, so both
            // follow the overlay-aware rule.
            _headerLayout.TapBackButton += (sender, args) => ((IPressBackButton)this).PressBackButton();

            // Create button
            _createButton = new DFCGoalSetOverviewCreateButton();
            _createButton.Tapped += OnTapped;
            _createButton.AnimationEnded += OnAnimationEnded;
            Children.Add(_createButton);
        }

        /// <summary>
        /// Does nothing unless the BindingContext is a DFMDataWizardItemViewModel; its Description
        /// is sent as the event title.
        /// </summary>
        private void OnTapped(object sender, EventArgs e)
        {
            var model = BindingContext as Modules.Data.DFMDataWizardItemViewModel;
            if (model == null)
            {
                return;
            }

            DFNFirebaseAnalyticsManager.Instance.SendEvent("df_click_1tap_create", "title", model.Description);
            DFDWizardItemManager.Instance.AddWizardItem(model);
        }

        /// <summary>
        /// The overlay is created and added only once and is added after the button so it draws on
        /// top; later calls just show it again.
        /// </summary>
        private void OnAnimationEnded(object sender, EventArgs e)
        {
            if (_wizardCreatedLayout == null)
            {
                _wizardCreatedLayout = new DFCWizardCreatedLayout();
                Children.Add(_wizardCreatedLayout);
                _wizardCreatedLayout.ButtonTapped += (o, args) => ((IPressBackButton)this).PressBackButton();
            }
            _wizardCreatedLayout.IsVisible = true;
        }

        /// <summary>
        /// Always returns true, so the back press counts as handled in both branches.
        /// </summary>
        bool IPressBackButton.PressBackButton()
        {
            // If the overlay was never created, the null-conditional yields a null bool and
            // GetValueOrDefault turns it into false.
            if ((_wizardCreatedLayout?.IsVisible).GetValueOrDefault())
            {
                // Once an item has been created, back skips the earlier pages and returns to the
                // menu that matches the theme setting.
                CynenoPageManager.Instance.PopToLayout(CynenoSetting.IsVioletTheme ? DFCVioletMenuLayout.Instance : DFCMenuLayout.Instance);
                return true;
            }

            CynenoPageManager.Instance.Pop(this);
            return true;
        }

        public override void OnAppearing()
        {
            DFNFirebaseAnalyticsManager.Instance.SendEvent("df_view_1tap_goaloverview");
            base.OnAppearing();
            // Scrolls to the top without animation, so the reused instance opens at its first
            // section.
            _contentsScrollView.ScrollToAsync(0, 0, false);
            if ((_wizardCreatedLayout?.IsVisible).GetValueOrDefault())
            {
                _wizardCreatedLayout.IsVisible = false;
            }
        }

        protected override void LayoutChildren(double x, double y, double width, double height)
        {
            var horizontalMargin = 0;
            // The margin is zero, so the header is measured and laid out at the full width and
            // takes its requested height.
            var headerSize = _headerLayout.Measure(width - horizontalMargin * 2, height, MeasureFlags.None).Request;
            _headerLayout.Layout(new Rectangle(x + horizontalMargin, y, width - horizontalMargin * 2, headerSize.Height));

            // The scroll view starts one corner radius above the header's bottom. For example,
            // with a header height of 80 and a radius of 16, it starts at y + 64 and its height is
            // height - 64.
            _contentsScrollView.Layout(new Rectangle(x, y + headerSize.Height - CynenoDesignOverview.DetailOverviewHeaderCornerRadius.Value, width, height - (headerSize.Height - CynenoDesignOverview.DetailOverviewHeaderCornerRadius.Value)));

            // The button's rectangle comes from the design helper and is placed relative to the
            // bottom of this layout.
            _createButton.Layout(CynenoDesignOverview.OneTapAddButton.RectangleInLayoutFromBottom(x, y, width, height));
            // Once the overlay exists, it covers this whole layout.
            _wizardCreatedLayout?.Layout(new Rectangle(x, y, width, height));
        }
    }
}
