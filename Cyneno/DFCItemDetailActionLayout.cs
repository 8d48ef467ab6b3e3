/*
 * Bottom bar of the detail pages, made of three equal-width buttons for done, delete and share.
 * The base is bound to the "Accomplished" property, and DFAUpdate sets the done button's text
 * (habit-formed text for type "habit") and its on or off image from the view model. Clicks are
 * raised again as Completed, Deleted and Shared. Completed carries the state the item should move
 * to, and only while a view model is bound.
 */
using System;
using Cyneno.Localization;
using Xamarin.Forms;

namespace Cyneno
{
    /// <summary>
    /// Bottom bar of the detail pages: done (or, for a habit, formed), delete and share. The done
    /// button raises Completed with true while the bound item is not accomplished and with false
    /// while it is; its image shows the state.
    /// </summary>
    public class DFCItemDetailActionLayout : DFCItemDetailBoundLayout
    {
        public event EventHandler<DFCBooleanEventArgs> Completed;
        public event EventHandler Deleted;
        public event EventHandler Shared;

        private readonly Button _doneButton;
        private readonly Button _deleteButton;
        private readonly Button _shareButton;

        public DFCItemDetailActionLayout()
            : base("Accomplished")
        {
            BackgroundColor = Color.White;

            _doneButton = CreateButton(LocalString.Done_text, "detailactiondoneoff");
            _doneButton.Clicked += (s, e) =>
            {
                if (ViewModel != null)
                {
                    // The argument is the opposite of the current state: Accomplished 0, or any
                    // value other than 1, gives true, and 1 gives false.
                    Completed?.Invoke(this, new DFCBooleanEventArgs(ViewModel.Accomplished != 1));
                }
            };
            Children.Add(_doneButton);

            _deleteButton = CreateButton(LocalString.delete_confirm_text, "detailactiondelete");
            _deleteButton.Clicked += (s, e) => Deleted?.Invoke(this, EventArgs.Empty);
            Children.Add(_deleteButton);

            // The share button has no text and shows only its image.
            _shareButton = CreateButton(null, "detailactionshare");
            _shareButton.Clicked += (s, e) => Shared?.Invoke(this, EventArgs.Empty);
            Children.Add(_shareButton);
        }

        private static Button CreateButton(string text, string imageUri)
        {
            return new Button
            {
                Text = text,
                ImageSource = imageUri,
                TextColor = DFTheme.ColorDetailDark,
                BackgroundColor = Color.Transparent,
                FontFamily = DFUtility.GetRubikFontFamily(),
                FontSize = 13,
            };
        }

        public override void DFAUpdate()
        {
            if (ViewModel == null)
            {
                return;
            }
            // The type is compared exactly, so only the lowercase string "habit" switches the
            // text.
            _doneButton.Text = ViewModel.Type == "habit" ? LocalString.Habit_formed_text : LocalString.Done_text;
            _doneButton.ImageSource = ViewModel.Accomplished == 1 ? "detailactiondoneon" : "detailactiondoneoff";
        }

        protected override void LayoutChildren(double x, double y, double width, double height)
        {
            // Each button gets a third of the width, from left to right: done, delete, share.
            var third = width / 3;
            _doneButton.Layout(new Rectangle(x, y, third, height));
            _deleteButton.Layout(new Rectangle(x + third, y, third, height));
            _shareButton.Layout(new Rectangle(x + third * 2, y, third, height));
        }
    }
}
