/*
 * Builds one row as a grid of four columns and two rows, and keeps it in step with its
 * DFAItemViewModel. OnBindingContextChanged moves the PropertyChanged subscription to the new
 * model, and every model change reruns UpdateRow. Check and star clicks flip integer flags on the
 * model, and the resulting change events redraw the row. A reorder passes through a static field
 * and the drag data package. The source cell records its model when the drag starts, and the cell
 * it lands on passes both models to its parent list's MoveItem.
 */
using System.ComponentModel;
using Xamarin.Forms;

namespace Cyneno
{
    /// <summary>
    /// Row of DFAItemListView: selection mark (edit mode), check, description, a dream's progress
    /// and the star. The row view carries the drag (edit mode) and drop recognizers that reorder
    /// the list, and a left swipe that asks to delete the item.
    /// </summary>
    public class DFAItemViewCell : ViewCell
    {
        /// <summary>
        /// Key under which OnDragStarting stores the dragged model in the drag data's Properties
        /// and OnDrop reads it back.
        /// </summary>
        private const string DragDataKey = "DFAItemViewModel";

        /// <summary>
        /// The row being dragged, for drops whose data package lacks it.
        /// </summary>
        private static DFAItemViewModel _draggedViewModel;

        private readonly Image _selectImage;
        private readonly DFCImageButton _checkButton;
        private readonly Label _descriptionLabel;
        private readonly DFCItemProgressLayout _progressLayout;
        private readonly DFCImageButton _starButton;
        private readonly DragGestureRecognizer _dragGestureRecognizer;
        private DFAItemViewModel _viewModel;

        public DFAItemViewCell()
        {
            // Shown only in edit mode. Input-transparent like the label and progress, so touches
            // on them pass through to the row.
            _selectImage = new Image { Source = "iconselectoff", IsVisible = false, InputTransparent = true };

            _checkButton = new DFCImageButton();
            _checkButton.Clicked += OnCheckClicked;

            _descriptionLabel = new Label
            {
                FontFamily = DFUtility.GetFontFamily(),
                TextColor = DFTheme.ColorListDarkText,
                VerticalTextAlignment = TextAlignment.Center,
                LineBreakMode = LineBreakMode.TailTruncation,
                MaxLines = 2,
                InputTransparent = true
            };
            // The text follows the model's Description through the cell's binding context.
            _descriptionLabel.SetBinding(Label.TextProperty, "Description");

            _progressLayout = new DFCItemProgressLayout
            {
                HeightRequest = CynenoDesignItem.DreamProgressHeightRequest.Value,
                IsVisible = false,
                InputTransparent = true
            };

            _starButton = new DFCImageButton();
            _starButton.Clicked += OnStarClicked;

            // The columns are the select mark at auto width, a 40-wide check, the description
            // filling the rest, and a 40-wide star. The second row, under the description, holds a
            // dream's progress.
            var grid = new Grid
            {
                Padding = new Thickness(8, 0),
                ColumnSpacing = 4,
                RowSpacing = 2,
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = GridLength.Auto },
                    new ColumnDefinition { Width = 40 },
                    new ColumnDefinition { Width = GridLength.Star },
                    new ColumnDefinition { Width = 40 }
                },
                RowDefinitions =
                {
                    new RowDefinition { Height = GridLength.Star },
                    new RowDefinition { Height = GridLength.Auto }
                }
            };
            grid.Children.Add(_selectImage, 0, 0);
            // The side controls span both rows, so the progress row only adds height under the
            // description column.
            Grid.SetRowSpan(_selectImage, 2);
            grid.Children.Add(_checkButton, 1, 0);
            Grid.SetRowSpan(_checkButton, 2);
            grid.Children.Add(_descriptionLabel, 2, 0);
            grid.Children.Add(_progressLayout, 2, 1);
            grid.Children.Add(_starButton, 3, 0);
            Grid.SetRowSpan(_starButton, 2);

            // Dragging starts disabled, and UpdateRow enables it only while the model is in edit
            // mode.
            _dragGestureRecognizer = new DragGestureRecognizer { CanDrag = false };
            _dragGestureRecognizer.DragStarting += OnDragStarting;
            grid.GestureRecognizers.Add(_dragGestureRecognizer);

            var dropGestureRecognizer = new DropGestureRecognizer { AllowDrop = true };
            dropGestureRecognizer.Drop += OnDrop;
            grid.GestureRecognizers.Add(dropGestureRecognizer);

            var swipeGestureRecognizer = new SwipeGestureRecognizer { Direction = SwipeDirection.Left };
            // The lambda reads _viewModel when the swipe happens, so it sends the model bound at
            // that moment, which may be null.
            swipeGestureRecognizer.Swiped += (s, e) => CynenoPurpleMainPage.Instance.ConfirmDelete(_viewModel);
            grid.GestureRecognizers.Add(swipeGestureRecognizer);

            View = grid;
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            // Unsubscribe from the previous model first, so its later changes no longer redraw
            // this cell once the cell shows another item.
            if (_viewModel != null)
            {
                _viewModel.PropertyChanged -= OnViewModelPropertyChanged;
            }
            _viewModel = BindingContext as DFAItemViewModel;
            if (_viewModel != null)
            {
                _viewModel.PropertyChanged += OnViewModelPropertyChanged;
            }
            // When the binding context is not a DFAItemViewModel, UpdateRow returns without
            // touching the views.
            UpdateRow();
        }

        private void OnViewModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Any property change redraws the whole row; the property name isn't checked.
            UpdateRow();
        }

        /// <summary>
        /// Habits are done when checked on DFConstants.DateTimeHabitProgress, tasks and dreams
        /// when accomplished.
        /// </summary>
        private bool IsDone => _viewModel.Type == DFConstants.ITEMTYPE_HABIT ? _viewModel.Checked == 1 : _viewModel.Accomplished == 1;

        private void UpdateRow()
        {
            if (_viewModel == null)
            {
                return;
            }
            // Edit mode is read from this row's model, so each row follows its own flag.
            var editing = _viewModel.Editing;
            _selectImage.IsVisible = editing;
            _selectImage.Source = _viewModel.Selected ? "iconselectall" : "iconselectoff";
            _checkButton.Source = IsDone ? "itemcheckon" : "itemcheckoff";
            // Check and star are disabled in edit mode, so they can't change the item while rows
            // are being selected.
            _checkButton.IsEnabled = !editing;
            _starButton.Source = _viewModel.Favorite == 1 ? "itemstaron" : "itemstaroff";
            _starButton.IsEnabled = !editing;
            // Only dreams show the progress layout.
            _progressLayout.IsVisible = _viewModel.Type == DFConstants.ITEMTYPE_DREAM;
            _descriptionLabel.TextColor = IsDone ? DFTheme.ColorItemLightGrayText : DFTheme.ColorListDarkText;
            _dragGestureRecognizer.CanDrag = editing;
        }

        private void OnCheckClicked(object sender, System.EventArgs e)
        {
            if (_viewModel == null)
            {
                return;
            }
            // The new value is the opposite of IsDone. For example, a task with Accomplished 1
            // gives 0, which clears both Checked and Accomplished.
            var done = IsDone ? 0 : 1;
            switch (_viewModel.Type)
            {
                // Habits change only Checked, which is the flag IsDone reads for them.
                case DFConstants.ITEMTYPE_HABIT:
                    _viewModel.Checked = done;
                    break;
                case DFConstants.ITEMTYPE_TASK:
                    _viewModel.Checked = done;
                    _viewModel.Accomplished = done;
                    break;
                // Dreams and any other type change only Accomplished.
                default:
                    _viewModel.Accomplished = done;
                    break;
            }
        }

        private void OnStarClicked(object sender, System.EventArgs e)
        {
            if (_viewModel != null)
            {
                // Toggles between 1 and 0, and any value other than 1 becomes 1.
                _viewModel.Favorite = _viewModel.Favorite == 1 ? 0 : 1;
            }
        }

        private void OnDragStarting(object sender, DragStartingEventArgs e)
        {
            // Stored both in the static field and in the package; OnDrop prefers the package entry
            // when it holds a model.
            _draggedViewModel = _viewModel;
            e.Data.Properties[DragDataKey] = _viewModel;
            // A plain-text form of the drag, null when no model is bound.
            e.Data.Text = _viewModel?.Description;
        }

        private void OnDrop(object sender, DropEventArgs e)
        {
            // Starts from the static record and replaces it with the package's model when the
            // package holds one.
            var dragged = _draggedViewModel;
            if (e.Data != null && e.Data.Properties.TryGetValue(DragDataKey, out var data) && data is DFAItemViewModel viewModel)
            {
                dragged = viewModel;
            }
            // Cleared before the move, so a later drop without package data can't reuse this drag.
            // If the parent isn't a DFAItemListView, nothing moves.
            _draggedViewModel = null;
            (Parent as DFAItemListView)?.MoveItem(dragged, _viewModel);
            // Marks the drop handled, so Xamarin.Forms does no further processing of it.
            e.Handled = true;
        }
    }
}
