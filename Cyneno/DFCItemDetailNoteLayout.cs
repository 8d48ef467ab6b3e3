/*
 * Shows the bound item's Note in an editor centred on the detail page. The editor writes edits
 * back through its two-way Text binding. Because it auto-sizes on text changes, it asks for a new
 * measure as lines are added, so the box grows downward.
 */
using System;
using Cyneno.Localization;
using Xamarin.Forms;

namespace Cyneno
{
    /// <summary>
    /// Note box of the detail pages: an editor bound two-way to the item's Note that grows with
    /// its text.
    /// </summary>
    public class DFCItemDetailNoteLayout : DFALayout
    {
        private readonly Editor _editor;

        public DFCItemDetailNoteLayout()
        {
            HorizontalOptions = LayoutOptions.Center;

            _editor = new Editor
            {
                Placeholder = LocalString.Add_a_note_text,
                PlaceholderColor = DFTheme.ColorItemLightGrayText,
                TextColor = DFTheme.ColorDetailDark,
                BackgroundColor = Color.Transparent,
                FontFamily = DFUtility.GetRubikFontFamily(),
                FontSize = 15,
                AutoSize = EditorAutoSizeOption.TextChanges,
            };
            // The path is resolved against the BindingContext this layout passes down, so the
            // editor follows whichever item the page binds.
            _editor.SetBinding(Editor.TextProperty, "Note");
            Children.Add(_editor);
        }

        /// <summary>
        /// Ignores both constraints: the width is always DetailCommonBoxWidth, and the height is
        /// the editor's natural height at that width, never less than DetailCommonBoxHeight; e.g. a
        /// floor of 48 and an editor wanting 90 for three lines gives 90.
        /// </summary>
        protected override SizeRequest OnMeasure(double widthConstraint, double heightConstraint)
        {
            var width = CynenoDesignItemDetail.DetailCommonBoxWidth.Value;
            var editorHeight = _editor.Measure(width, double.PositiveInfinity).Request.Height;
            return new SizeRequest(new Size(width, Math.Max(editorHeight, CynenoDesignItemDetail.DetailCommonBoxHeight.Value)));
        }

        protected override void LayoutChildren(double x, double y, double width, double height)
        {
            _editor.Layout(new Rectangle(x, y, width, height));
        }
    }
}
