/*
 * Offers a checklist of existing items of ItemType to link to one dream. ShowPopup records the
 * dream id and callback, rebuilds one row per item not yet linked to it, and shows the page. Done
 * writes the dream id into every checked item's Iditem, saves at once, raises Completed and
 * answers true. Cancel, and the back button through IPressBackButton, raise Canceled and answer
 * false. The callback is cleared as it is used, so each ShowPopup gets at most one answer.
 */
using System;
using System.Collections.Generic;
using Cyneno.Localization;
using Cyneno.ThemePurple;
using Xamarin.Forms;

namespace Cyneno
{
    /// <summary>
    /// Full-page chooser of existing habits to link to a dream: the chosen ones get Iditem = the
    /// dream. Done raises Completed and calls back with true; Cancel and back raise Canceled and
    /// call back with false.
    /// </summary>
    public class DFCPopupHabitLinkLayout : DFALayout, IPressBackButton
    {
        public event EventHandler Completed;
        public event EventHandler Canceled;

        private readonly Label _titleLabel;
        private readonly StackLayout _itemStackLayout;
        private readonly ScrollView _scrollView;
        private readonly StackLayout _buttonLayout;
        /// <summary>
        /// Each row's checkbox paired with the item it stands for; rebuilt together with the
        /// visible rows on every ShowPopup so the two stay in step.
        /// </summary>
        private readonly List<KeyValuePair<CheckBox, DFAItemViewModel>> _rows = new List<KeyValuePair<CheckBox, DFAItemViewModel>>();
        private string _idItem;
        private EventHandler<DFCBooleanEventArgs> _callback;

        /// <summary>
        /// The item type offered for linking.
        /// </summary>
        protected virtual string ItemType => DFConstants.ITEMTYPE_HABIT;

        public DFCPopupHabitLinkLayout()
        {
            BackgroundColor = Color.White;

            // ItemType is virtual and read here during construction, so an override must not rely
            // on fields a subclass sets in its own constructor; any type other than habit gets the
            // task caption.
            _titleLabel = new Label
            {
                Text = ItemType == DFConstants.ITEMTYPE_HABIT ? LocalString.Habit_text : LocalString.Task_text,
                FontFamily = DFUtility.GetFontFamilyBold(),
                FontSize = 18,
                TextColor = DFTheme.ColorListDarkText,
            };
            Children.Add(_titleLabel);

            _itemStackLayout = new StackLayout { Padding = new Thickness(16, 0), Spacing = 4 };
            _scrollView = new ScrollView { Content = _itemStackLayout };
            Children.Add(_scrollView);

            var cancelButton = CreateButton(PurpleCommonString.Cancel_text, DFTheme.ColorItemLightGrayText);
            cancelButton.Clicked += (s, e) => Cancel();
            var doneButton = CreateButton(LocalString.Done_text, DFTheme.ColorMenuPurpleText);
            doneButton.Clicked += OnDone;
            _buttonLayout = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.End,
                Padding = new Thickness(16, 0),
                Children = { cancelButton, doneButton }
            };
            Children.Add(_buttonLayout);
        }

        private static Button CreateButton(string text, Color textColor)
        {
            return new Button
            {
                Text = text,
                BackgroundColor = Color.Transparent,
                TextColor = textColor,
                FontFamily = DFUtility.GetFontFamilyBold(),
                FontSize = 15
            };
        }

        /// <summary>
        /// Lists the items of ItemType not yet linked to idItem, none chosen.
        /// </summary>
        public void ShowPopup(string idItem, EventHandler<DFCBooleanEventArgs> callback)
        {
            // Both are kept for OnDone and Answer; a second ShowPopup before an answer replaces
            // the earlier callback, which then never fires.
            _idItem = idItem;
            _callback = callback;
            _rows.Clear();
            _itemStackLayout.Children.Clear();
            foreach (var viewModel in DFAItemViewModelManager.Instance.GetViewModelList(ItemType))
            {
                // Items already linked to this dream are left out, while items linked to a
                // different dream are listed, and checking one moves it to this dream.
                if (viewModel.Iditem == idItem)
                {
                    continue;
                }
                var checkBox = new CheckBox { Color = DFTheme.ColorMenuPurpleText };
                var label = new Label
                {
                    Text = viewModel.Description,
                    FontFamily = DFUtility.GetFontFamily(),
                    FontSize = 15,
                    TextColor = DFTheme.ColorListDarkText,
                    VerticalTextAlignment = TextAlignment.Center,
                    HorizontalOptions = LayoutOptions.FillAndExpand
                };
                // Tapping the label toggles the checkbox as well, so the whole row width works as
                // a target.
                label.GestureRecognizers.Add(new TapGestureRecognizer { Command = new Command(() => checkBox.IsChecked = !checkBox.IsChecked) });
                _itemStackLayout.Children.Add(new StackLayout
                {
                    Orientation = StackOrientation.Horizontal,
                    Children = { checkBox, label }
                });
                _rows.Add(new KeyValuePair<CheckBox, DFAItemViewModel>(checkBox, viewModel));
            }
            // Starts a reopened list at its first row; the scroll is not awaited.
            _scrollView.ScrollToAsync(0, 0, false);
            IsVisible = true;
        }

        private void OnDone(object sender, EventArgs e)
        {
            foreach (var row in _rows)
            {
                if (row.Key.IsChecked)
                {
                    row.Value.Iditem = _idItem;
                }
            }
            // Saves before the listeners and the callback run, so they see the stored links; the
            // save runs even when nothing is checked.
            DFAItemModelManager.Instance.UpdateDBNow();
            Completed?.Invoke(this, EventArgs.Empty);
            Answer(true);
        }

        private void Cancel()
        {
            Canceled?.Invoke(this, EventArgs.Empty);
            Answer(false);
        }

        private void Answer(bool result)
        {
            // The callback is taken and cleared before it is called, so a later Done, Cancel or
            // back press cannot answer twice. A ShowPopup made from inside the callback also keeps
            // its new callback.
            var callback = _callback;
            _callback = null;
            callback?.Invoke(this, new DFCBooleanEventArgs(result));
        }

        bool IPressBackButton.PressBackButton()
        {
            // Back always cancels and reports true.
            Cancel();
            return true;
        }

        protected override void LayoutChildren(double x, double y, double width, double height)
        {
            // The title sits 24 in from the left and top within a 64 band, and the buttons take
            // the bottom 64. The list fills the rest; e.g. a 640 height leaves it 512 high from y
            // + 64.
            var titleHeight = 64;
            var buttonHeight = 64;
            _titleLabel.Layout(new Rectangle(x + 24, y + 24, width - 48, titleHeight - 32));
            _scrollView.Layout(new Rectangle(x, y + titleHeight, width, height - titleHeight - buttonHeight));
            _buttonLayout.Layout(new Rectangle(x, y + height - buttonHeight, width, buttonHeight));
        }
    }
}
