/*
 * Adds an add button, an edit label and a replacement label button on top of a
 * DFCNavigationLayout, and positions them from the back-button metrics. The list view is assigned
 * from outside and must be set before SetListContent, which adds it and raises the buttons above
 * it. EnableRightButtonLabel and DisableRightButtonLabel swap the edit label for the label button
 * and back again. Through that swap, _addButtonVisible remembers whether the caller wanted the add
 * button. Subclasses react through OnTapEditButton and OnAddClicked.
 */
using System;
using Cyneno.Localization;
using Xamarin.Forms;

namespace Cyneno
{
    /// <summary>
    /// List page of dreams, habits and tasks: the rows of ItemListView (reordered by dragging a row
    /// onto another), an add button, and an edit button on the right of the title that gives way
    /// to a label button (Done) in edit mode.
    /// </summary>
    public class DFCDragAndDropLayout : DFCNavigationLayout
    {
        private readonly DFCImageButton _addButton;
        private readonly DFALabel _editButton;
        private readonly DFALabel _rightButtonLabel;
        private EventHandler _rightButtonHandler;
        /// <summary>
        /// Add-button visibility last requested through SetAddButton. EnableRightButtonLabel hides
        /// the button regardless of this value, and DisableRightButtonLabel restores it from here.
        /// </summary>
        private bool _addButtonVisible = true;

        public DFAItemListView ItemListView { get; set; }

        public string AddButtonUri
        {
            // Only a file image source gives back a path; any other source type reads as null.
            get => _addButton.Source is FileImageSource file ? file.File : null;
            // A string becomes an image source through the implicit conversion from string.
            set => _addButton.Source = value;
        }

        public bool EnableBackButton
        {
            // Reads and writes the visibility of the back button inherited from the base layout.
            get => _backButton.IsVisible;
            set => _backButton.IsVisible = value;
        }

        public DFCDragAndDropLayout()
        {
            _addButton = new DFCImageButton();
            _addButton.Clicked += OnAddClicked;
            Children.Add(_addButton);

            _editButton = CreateLabelButton(LocalString.Edit_text);
            // The edit label calls the virtual handler with itself as sender, so subclass
            // overrides run on each tap.
            _editButton.GestureRecognizers.Add(new TapGestureRecognizer { Command = new Command(() => OnTapEditButton(_editButton, EventArgs.Empty)) });
            Children.Add(_editButton);

            _rightButtonLabel = CreateLabelButton(null);
            _rightButtonLabel.IsVisible = false;
            // The handler is read from the field at tap time, so after DisableRightButtonLabel has
            // set it to null, a tap does nothing.
            _rightButtonLabel.GestureRecognizers.Add(new TapGestureRecognizer { Command = new Command(() => _rightButtonHandler?.Invoke(_rightButtonLabel, EventArgs.Empty)) });
            Children.Add(_rightButtonLabel);
        }

        private static DFALabel CreateLabelButton(string text)
        {
            return new DFALabel
            {
                Text = text,
                FontFamily = DFUtility.GetFontFamilyBold(),
                FontSize = CynenoDesignItemList.EditLabelFontSize.Value,
                TextColor = DFTheme.ColorLightText,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center
            };
        }

        /// <summary>
        /// Adds ItemListView under the buttons.
        /// </summary>
        public void SetListContent()
        {
            // ItemListView has to be assigned before this call. The list is added after the
            // buttons and then the buttons are raised, so they stay drawn over the list.
            Children.Add(ItemListView);
            RaiseChild(_addButton);
            RaiseChild(_editButton);
            RaiseChild(_rightButtonLabel);
        }

        public void SetListLayout(Rectangle rect)
        {
            // Null-conditional, so a layout pass before the list is set does nothing.
            ItemListView?.Layout(rect);
        }

        public void SetAddButton(bool visible)
        {
            _addButtonVisible = visible;
            _addButton.IsVisible = visible;
        }

        public void ScrollToTop(bool animated)
        {
            var source = ItemListView?.DFASource;
            // An empty or missing source skips the scroll, since there is no first row to scroll
            // to.
            if (source != null && source.Count > 0)
            {
                ItemListView.ScrollTo(source[0], ScrollToPosition.Start, animated);
            }
        }

        /// <summary>
        /// Shows the label button in place of the edit button; a tap calls handler.
        /// </summary>
        public void EnableRightButtonLabel(string text, EventHandler handler)
        {
            _rightButtonLabel.Text = text;
            _rightButtonHandler = handler;
            _rightButtonLabel.IsVisible = true;
            // While the label button shows, the edit label and the add button are hidden.
            _editButton.IsVisible = false;
            _addButton.IsVisible = false;
        }

        public void DisableRightButtonLabel()
        {
            _rightButtonLabel.IsVisible = false;
            _rightButtonHandler = null;
            _editButton.IsVisible = true;
            // The caller's choice is restored rather than always showing the add button, and the
            // relayout then places the buttons again.
            _addButton.IsVisible = _addButtonVisible;
            UpdateChildrenLayout();
        }

        /// <summary>
        /// Subclasses enter edit mode first; the layout is then redone for the edit-mode list.
        /// </summary>
        protected virtual void OnTapEditButton(object sender, EventArgs e)
        {
            UpdateChildrenLayout();
        }

        protected virtual void OnAddClicked(object sender, EventArgs e)
        {
        }

        protected override void LayoutChildren(double x, double y, double width, double height)
        {
            var back = CynenoDesignItemDetail.BackButton;
            var side = back.X + back.Width;
            // The edit area runs to the right edge and is back.X wider than the back button's
            // right end. Example: back X 8, width 40 and layout width 360 give side 48 and a
            // rectangle from 304 with width 56, ending at 360.
            var right = new Rectangle(x + width - side - back.X, y + back.Y, side + back.X, back.Height);
            _editButton.Layout(right);
            _rightButtonLabel.Layout(right);

            // The add button is a square 1.5 times the back button's height. It is inset twice
            // back.X from the right and rests on the bottom gradient band. Example: back height 40
            // and X 8 give a 60-unit square whose right edge is 16 from the layout's right.
            var addSize = back.Height * 1.5;
            _addButton.Layout(new Rectangle(x + width - addSize - back.X * 2, y + height - CynenoDesignItemList.BottomGradientHeight.Value - addSize, addSize, addSize));

            base.LayoutChildren(x, y, width, height);
        }
    }
}
