using System.ComponentModel;

namespace Cyneno
{
    /// <summary>
    /// A part of an add or detail page bound to the item's view model: it redraws (DFAUpdate) when
    /// it is bound and when the one property it shows changes.
    /// </summary>
    public abstract class DFCItemDetailBoundLayout : DFALayout
    {
        private readonly string _shownProperty;

        protected DFAItemViewModel ViewModel { get; private set; }

        protected DFCItemDetailBoundLayout(string shownProperty)
        {
            _shownProperty = shownProperty;
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            if (ViewModel != null)
            {
                ViewModel.PropertyChanged -= OnViewModelPropertyChanged;
            }
            ViewModel = BindingContext as DFAItemViewModel;
            if (ViewModel != null)
            {
                ViewModel.PropertyChanged += OnViewModelPropertyChanged;
            }
            DFAUpdate();
        }

        private void OnViewModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == _shownProperty)
            {
                DFAUpdate();
            }
        }
    }
}
