using Xamarin.Forms;

namespace Cyneno
{
    /// <summary>
    /// Title of the detail pages: the bound item's description, edited in place and growing with
    /// its text. A title left blank gets back the description it had when editing began.
    /// </summary>
    public class DFCItemDetailDescriptionLayout : Editor
    {
        private string _descriptionBeforeEdit;

        public DFCItemDetailDescriptionLayout()
        {
            AutoSize = EditorAutoSizeOption.TextChanges;
            SetBinding(TextProperty, new Binding("Description"));
            Focused += (s, e) => _descriptionBeforeEdit = (BindingContext as DFAItemViewModel)?.Description;
            Unfocused += OnUnfocused;
        }

        /// <summary>
        /// Label-style settings the pages give; an editor shows all its lines.
        /// </summary>
        public int MaxLines { get; set; }

        public double LineHeight { get; set; }

        private void OnUnfocused(object sender, FocusEventArgs e)
        {
            if (BindingContext is DFAItemViewModel viewModel && string.IsNullOrWhiteSpace(viewModel.Description))
            {
                viewModel.Description = _descriptionBeforeEdit;
            }
        }
    }
}
