/*
 * Reads the dream's milestones from the view-model manager, sorts them by Priority and builds one
 * check box row for each, refreshing the progress bar after every rebuild. Ticking a box writes
 * Accomplished on that milestone's view model and makes the dream announce its progress again.
 * Typing a description and completing the entry creates a model item, saves it at once through the
 * model manager, and then rebuilds the rows. The header toggles the rows and the entry together,
 * while the progress bar always stays visible.
 */
using System.Linq;
using Cyneno.Localization;
using Cyneno.Modules.Auth;
using Xamarin.Forms;

namespace Cyneno
{
    /// <summary>
    /// Milestones of the bound dream: a "Dream progress" header (a tap opens or closes the list),
    /// the progress bar, one check box per milestone and an entry that adds a milestone.
    /// </summary>
    public class DFCDreamDetailRelatedMilestoneLayout : DFALayout
    {
        private readonly StackLayout _contentLayout;
        private readonly Label _headerLabel;
        private readonly DFCDreamDetailRelatedMilestoneProgressLayout _progressLayout;
        private readonly StackLayout _listLayout;
        private readonly Entry _addEntry;

        public DFCDreamDetailRelatedMilestoneLayout()
        {
            _headerLabel = new Label
            {
                Text = LocalString.Dream_progress_text,
                TextColor = DFTheme.ColorDetailDark,
                FontFamily = DFUtility.GetRubikFontFamilyMedium(),
                FontSize = 16,
            };
            var tapGesture = new TapGestureRecognizer();
            // The list's visibility stands for the expanded state, since SetExpanded always
            // changes the list and the entry together.
            tapGesture.Tapped += (s, e) => SetExpanded(!_listLayout.IsVisible);
            _headerLabel.GestureRecognizers.Add(tapGesture);

            // The bar's height comes from the DreamProgress design rectangle.
            _progressLayout = new DFCDreamDetailRelatedMilestoneProgressLayout { HeightRequest = CynenoDesignItemDetail.DreamProgress.Height };
            _listLayout = new StackLayout { Spacing = 0 };
            _addEntry = new Entry
            {
                Placeholder = LocalString.Add_action_item_instruction,
                PlaceholderColor = DFTheme.ColorItemLightGrayText,
                TextColor = DFTheme.ColorDetailDark,
                FontFamily = DFUtility.GetRubikFontFamily(),
                FontSize = 15,
            };
            _addEntry.Completed += OnAddCompleted;

            _contentLayout = new StackLayout
            {
                Spacing = 8,
                Children = { _headerLabel, _progressLayout, _listLayout, _addEntry },
            };
            Children.Add(_contentLayout);
        }

        public void Collapse()
        {
            SetExpanded(false);
        }

        private void SetExpanded(bool expanded)
        {
            _listLayout.IsVisible = expanded;
            _addEntry.IsVisible = expanded;
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            DFAUpdate();
        }

        public override void OnAppearing()
        {
            DFAUpdate();
        }

        /// <summary>
        /// Rebuilds the milestone rows in priority order and refreshes the progress.
        /// </summary>
        public override void DFAUpdate()
        {
            if (!(BindingContext is DFAItemViewModel dream))
            {
                return;
            }
            // Old rows and their check box handlers are discarded before the rows are rebuilt.
            _listLayout.Children.Clear();
            var milestones = DFAItemViewModelManager.Instance.GetViewModelList("milestone", dream.Id)
                .Where(milestone => milestone.Deleted == 0)
                .OrderBy(milestone => milestone.Priority);
            foreach (var milestone in milestones)
            {
                var checkBox = new CheckBox { IsChecked = milestone.Accomplished == 1, Color = DFTheme.ColorMenuPurpleText };
                // IsChecked is set in the initializer before this handler is attached, so building
                // a row never fires it. The handler captures this milestone and dream and writes
                // straight into that view model without a rebuild.
                checkBox.CheckedChanged += (s, e) =>
                {
                    milestone.Accomplished = e.Value ? 1 : 0;
                    UpdateProgress(dream);
                };
                _listLayout.Children.Add(new StackLayout
                {
                    Orientation = StackOrientation.Horizontal,
                    Children =
                    {
                        checkBox,
                        new Label
                        {
                            Text = milestone.Description,
                            TextColor = DFTheme.ColorDetailDark,
                            FontFamily = DFUtility.GetRubikFontFamily(),
                            FontSize = 15,
                            VerticalTextAlignment = TextAlignment.Center,
                        },
                    },
                });
            }
            _progressLayout.DFAUpdate();
        }

        /// <summary>
        /// The dream's Progress setter only announces a change, so the progress bars bound to it
        /// read the new value.
        /// </summary>
        private void UpdateProgress(DFAItemViewModel dream)
        {
            dream.Progress = -1;
            // The bar in this layout is refreshed directly as well.
            _progressLayout.DFAUpdate();
        }

        /// <summary>
        /// Adds the typed milestone to the end of the dream's milestones.
        /// </summary>
        private void OnAddCompleted(object sender, System.EventArgs e)
        {
            // With no dream bound, or with blank or whitespace text, nothing is added and the
            // typed text stays.
            if (!(BindingContext is DFAItemViewModel dream) || string.IsNullOrWhiteSpace(_addEntry.Text))
            {
                return;
            }
            var milestone = new DFAItemModel
            {
                Idowner = DFMAuthManager.Instance.DFMUser.Id,
                Iditem = dream.Id,
                Type = "milestone",
                Priority = DFAItemModelManager.Instance.GetCount("milestone", dream.Id),
                Description = _addEntry.Text,
                Favorite = 0,
                Accomplished = 0,
                Deleted = 0,
                Active = 0,
                TempID = DFUtility.GetTempID(),
                TemporaryID = true,
            };
            // The add and the immediate save run together under a lock on the manager instance, as
            // one step against any other code that locks the same instance.
            lock (DFAItemModelManager.Instance)
            {
                DFAItemModelManager.Instance.AddItem(milestone);
                DFAItemModelManager.Instance.UpdateDBNow();
            }
            // The entry is cleared first so the next milestone starts empty. DFAUpdate then
            // re-reads the list, and UpdateProgress announces the new progress.
            _addEntry.Text = "";
            DFAUpdate();
            UpdateProgress(dream);
        }

        protected override SizeRequest OnMeasure(double widthConstraint, double heightConstraint)
        {
            return _contentLayout.Measure(widthConstraint, heightConstraint);
        }

        protected override void LayoutChildren(double x, double y, double width, double height)
        {
            _contentLayout.Layout(new Rectangle(x, y, width, height));
        }
    }
}
