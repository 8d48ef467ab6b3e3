/*
 * Quick-add field made of a white rounded box behind a transparent Entry. Pressing return takes
 * the typed text, clears the field for the next entry, and raises Completed with that text.
 * Validation is left to the subscriber.
 */
using System;
using Cyneno.Localization;
using Xamarin.Forms;

namespace Cyneno
{
    /// <summary>
    /// Quick-add entry of the task list. Enter raises Completed with the typed text and clears
    /// the entry; the list decides what to add.
    /// </summary>
    public class DFCTaskDescriptionAddLabelLayout : DFALayout
    {
        private readonly BoxView _background;
        private readonly Entry _entry;

        public event EventHandler<DFCTextEventArgs> Completed;

        public DFCTaskDescriptionAddLabelLayout()
        {
            // InputTransparent lets touches on the box pass through to the entry above it.
            _background = new BoxView { Color = Color.White, CornerRadius = 8, InputTransparent = true };
            Children.Add(_background);

            _entry = new Entry
            {
                Placeholder = LocalString.Item_add_description_placeholder_text,
                PlaceholderColor = DFTheme.ColorItemLightGrayText,
                TextColor = DFTheme.ColorListDarkText,
                FontSize = 15,
                BackgroundColor = Color.Transparent,
                ReturnType = ReturnType.Done
            };
            _entry.Completed += OnEntryCompleted;
            Children.Add(_entry);
        }

        private void OnEntryCompleted(object sender, EventArgs e)
        {
            string text = _entry.Text;
            // The field is cleared before Completed is raised, so the handler sees it empty. The
            // text, which may be null or empty, travels only in the args.
            _entry.Text = string.Empty;
            Completed?.Invoke(this, new DFCTextEventArgs(text));
        }

        protected override void LayoutChildren(double x, double y, double width, double height)
        {
            const double padding = 12d;
            _background.Layout(new Rectangle(x, y, width, height));
            // Inset 12 on each side so the text stays clear of the rounded corners.
            _entry.Layout(new Rectangle(x + padding, y, width - 2 * padding, height));
        }
    }
}
