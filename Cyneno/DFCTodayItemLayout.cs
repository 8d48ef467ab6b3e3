/*
 * Row of the Today and task lists, bound to one DFAItemViewModel. It follows its view model's
 * PropertyChanged and its parent list's ItemsSource changes, redrawing through DFAUpdate, which
 * sets the check image, text color and star. The check button flips the done flag on the view
 * model, and the view model's change event then redraws the row. A tap on the description opens
 * the detail page for a task or a habit.
 */
using System;
using System.ComponentModel;
using Xamarin.Forms;

namespace Cyneno
{
    /// <summary>
    /// Row of the Today list. The check button marks a habit checked on
    /// DFConstants.DateTimeHabitProgress, or a task done; a tap on the description opens the
    /// item's detail page.
    /// </summary>
    public class DFCTodayItemLayout : DFALayout
    {
        /// <summary>
        /// Fixed for each row: "task" rows use Accomplished to mean done, and all others use
        /// Checked.
        /// </summary>
        private readonly string _itemType;
        private readonly DFCImageButton _checkButton;
        private readonly Label _descriptionLabel;
        private readonly Image _starImage;
        private DFAItemViewModel _viewModel;
        private ItemsView _list;

        public DFCTodayItemLayout(string itemType)
        {
            _itemType = itemType;
            BackgroundColor = Color.White;

            _checkButton = new DFCImageButton();
            _checkButton.Clicked += OnCheckClicked;
            Children.Add(_checkButton);

            _descriptionLabel = new Label
            {
                FontFamily = DFUtility.GetFontFamily(),
                TextColor = DFTheme.ColorListDarkText,
                VerticalTextAlignment = TextAlignment.Center,
                LineBreakMode = LineBreakMode.TailTruncation,
                MaxLines = 2
            };
            _descriptionLabel.SetBinding(Label.TextProperty, "Description");
            _descriptionLabel.GestureRecognizers.Add(new TapGestureRecognizer { Command = new Command(OnTapped) });
            Children.Add(_descriptionLabel);

            _starImage = new Image { InputTransparent = true };
            Children.Add(_starImage);
        }

        /// <summary>
        /// Reads _viewModel, so callers must first check that it is not null.
        /// </summary>
        private bool IsDone => _itemType == DFConstants.ITEMTYPE_TASK ? _viewModel.Accomplished == 1 : _viewModel.Checked == 1;

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            if (_viewModel != null)
            {
                // Unsubscribing from the old view model keeps a reused row from redrawing for an
                // item it no longer shows.
                _viewModel.PropertyChanged -= OnViewModelPropertyChanged;
            }
            _viewModel = BindingContext as DFAItemViewModel;
            if (_viewModel != null)
            {
                // Sets the view model's ViewType from this row's type, "task" or "today".
                _viewModel.ViewType = _itemType == DFConstants.ITEMTYPE_TASK ? DFConstants.ITEMTYPE_TASK : DFConstants.ITEMTYPE_TODAY;
                _viewModel.PropertyChanged += OnViewModelPropertyChanged;
            }
            // Runs even with a null context, in which case DFAUpdate returns without drawing.
            DFAUpdate();
        }

        private void OnViewModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            DFAUpdate();
        }

        protected override void OnParentSet()
        {
            base.OnParentSet();
            if (_list != null)
            {
                _list.PropertyChanged -= OnListPropertyChanged;
            }
            // Only an ItemsView parent is watched. Any other parent leaves _list null.
            _list = Parent as ItemsView;
            if (_list != null)
            {
                _list.PropertyChanged += OnListPropertyChanged;
            }
        }

        /// <summary>
        /// A reload (e.g. another day on Today) sets a new ItemsSource that may hold this row's view
        /// model again, so the row shows the state for the current day.
        /// </summary>
        private void OnListPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == ItemsView.ItemsSourceProperty.PropertyName)
            {
                DFAUpdate();
            }
        }

        public override void DFAUpdate()
        {
            if (_viewModel == null)
            {
                return;
            }
            _checkButton.Source = IsDone ? "itemcheckon" : "itemcheckoff";
            _descriptionLabel.TextColor = IsDone ? DFTheme.ColorItemLightGrayText : DFTheme.ColorListDarkText;
            _starImage.Source = _viewModel.Favorite == 1 ? "itemstaron" : null;
        }

        private void OnCheckClicked(object sender, EventArgs e)
        {
            if (_viewModel == null)
            {
                return;
            }
            var done = IsDone ? 0 : 1;
            // Checked is set for every type, and tasks also set Accomplished, which IsDone reads
            // for them. The resulting PropertyChanged events redraw the row through
            // OnViewModelPropertyChanged.
            _viewModel.Checked = done;
            if (_itemType == DFConstants.ITEMTYPE_TASK)
            {
                _viewModel.Accomplished = done;
            }
        }

        private void OnTapped()
        {
            if (_viewModel == null)
            {
                return;
            }
            if (_itemType == DFConstants.ITEMTYPE_TASK)
            {
                CynenoPurpleMainPage.Instance.EditTask(_viewModel);
            }
            else
            {
                CynenoPurpleMainPage.Instance.EditHabit(_viewModel);
            }
        }

        protected override SizeRequest OnMeasure(double widthConstraint, double heightConstraint)
        {
            // Takes the full available width and a fixed design height, so two description lines
            // must fit in that height.
            return new SizeRequest(new Size(widthConstraint, CynenoDesignItem.ItemHeight.Value));
        }

        protected override void LayoutChildren(double x, double y, double width, double height)
        {
            // Example for width 360, height 60: side is 48, the check spans 8–56, the description
            // 64–296, and a 24-unit star sits at 328–352, 18 down.
            var side = Math.Min(height, 48);
            _checkButton.Layout(new Rectangle(x + 8, y + (height - side) / 2, side, side));
            _descriptionLabel.Layout(new Rectangle(x + 16 + side, y, width - 32 - side * 2, height));
            _starImage.Layout(new Rectangle(x + width - 8 - side / 2, y + (height - side / 2) / 2, side / 2, side / 2));
        }
    }
}
