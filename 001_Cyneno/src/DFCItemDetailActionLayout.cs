using System;
using System.ComponentModel;
using Cyneno.Localization;
using Xamarin.Forms;

namespace Cyneno
{
    /// <summary>
    /// Bottom bar of the detail pages: done (or, for a habit, formed), delete and share. The done
    /// button raises Completed with true while the bound item is not accomplished and with false
    /// while it is; its image shows the state.
    /// </summary>
    public class DFCItemDetailActionLayout : DFALayout
    {
        public event EventHandler<DFCBooleanEventArgs> Completed;
        public event EventHandler Deleted;
        public event EventHandler Shared;

        private readonly Button _doneButton;
        private readonly Button _deleteButton;
        private readonly Button _shareButton;
        private DFAItemViewModel _viewModel;

        public DFCItemDetailActionLayout()
        {
            BackgroundColor = Color.White;

            _doneButton = CreateButton(LocalString.Done_text, "detailactiondoneoff");
            _doneButton.Clicked += (s, e) =>
            {
                if (_viewModel != null)
                {
                    Completed?.Invoke(this, new DFCBooleanEventArgs(_viewModel.Accomplished != 1));
                }
            };
            Children.Add(_doneButton);

            _deleteButton = CreateButton(LocalString.delete_confirm_text, "detailactiondelete");
            _deleteButton.Clicked += (s, e) => Deleted?.Invoke(this, EventArgs.Empty);
            Children.Add(_deleteButton);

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

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            if (_viewModel != null)
            {
                _viewModel.PropertyChanged -= OnViewModelPropertyChanged;
            }
            _viewModel = BindingContext as DFAItemViewModel;
            if (_viewModel != null)
            {
                _viewModel.PropertyChanged += OnViewModelPropertyChanged;
            }
            DFAUpdate();
        }

        private void OnViewModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "Accomplished")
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
            _doneButton.Text = _viewModel.Type == "habit" ? LocalString.Habit_formed_text : LocalString.Done_text;
            _doneButton.ImageSource = _viewModel.Accomplished == 1 ? "detailactiondoneon" : "detailactiondoneoff";
        }

        protected override void LayoutChildren(double x, double y, double width, double height)
        {
            var third = width / 3;
            _doneButton.Layout(new Rectangle(x, y, third, height));
            _deleteButton.Layout(new Rectangle(x + third, y, third, height));
            _shareButton.Layout(new Rectangle(x + third * 2, y, third, height));
        }
    }
}
