/*
 * Defines a view model holding a text and a selected flag, and a tappable Xamarin.Forms layout
 * that shows that text uppercased in a label above an underline bar. The layout binds its Text and
 * Selected bindable properties to the same-named properties of its BindingContext. A change to
 * either property calls DFAUpdate, which sets the label text, the label opacity and whether the
 * bar is visible. A tap can only select an item, never deselect it, and the two-way Selected
 * binding pushes true back into the view model, which then raises SelectionChanged with its text.
 */
using System;
using System.ComponentModel;
using Xamarin.Forms;

namespace Cyneno
{
    public class DFCTextWithSelectedViewModel : INotifyPropertyChanged
    {
        private string _text;
        private bool _selected;

        public event PropertyChangedEventHandler PropertyChanged;
        public event EventHandler<DFCTextEventArgs> SelectionChanged;

        public string Text
        {
            set
            {
                // Null, empty or whitespace values are ignored, so the stored text keeps its
                // previous value instead of being cleared.
                if (_text == value || string.IsNullOrWhiteSpace(value))
                    return;
                _text = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Text"));
            }
            get { return _text; }
        }

        public bool Selected
        {
            set
            {
                if (_selected == value)
                    return;
                _selected = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Selected"));
                // SelectionChanged fires only on a false-to-true change; deselecting raises only
                // PropertyChanged, so listeners hear about new selections alone.
                if (value)
                    SelectionChanged?.Invoke(this, new DFCTextEventArgs(Text));
            }
            get { return _selected; }
        }
    }

    public class DFCOneTapCategoryItemLayout : DFALayout
    {
        public static readonly BindableProperty TextProperty = BindableProperty.Create(nameof(Text), typeof(string), typeof(DFCOneTapCategoryItemLayout), null, BindingMode.OneWay, null, DFABindablePropertyChanged);
        /// <summary>
        /// Because the default mode is TwoWay, the BindingMode.Default binding set in the
        /// constructor writes tap-driven changes back to the source.
        /// </summary>
        public static readonly BindableProperty SelectedProperty = BindableProperty.Create(nameof(Selected), typeof(bool), typeof(DFCOneTapCategoryItemLayout), null, BindingMode.TwoWay, null, DFABindablePropertyChanged);

        public string Text => (string)GetValue(TextProperty);

        public bool Selected
        {
            set
            {
                // Any exception from SetValue is logged as a warning and swallowed, so the setter
                // itself does not propagate it.
                try
                {
                    SetValue(SelectedProperty, value);
                }
                catch (Exception e)
                {
                    DFLog.W($"Exception occured in DFCOneTapCategoryItemLayout.SetValue{e}");
                }
            }
            get => (bool)GetValue(SelectedProperty);
        }

        private readonly Label _categoryLabel;
        private readonly BoxView _bottomBoxView;

        /// <summary>
        /// Both bindable properties share this callback, so every Text or Selected change redraws
        /// the layout through DFAUpdate.
        /// </summary>
        private static void DFABindablePropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            if (bindable is DFALayout dfaLayout)
                dfaLayout.DFAUpdate();
        }

        public DFCOneTapCategoryItemLayout()
        {
            BackgroundColor = Color.Transparent;

            _categoryLabel = new Label
            {
                TextColor = Color.White,
                FontFamily = DFUtility.GetRubikFontFamilyMedium(),
                FontSize = CynenoDesignOneTap.CategoryLabelFontSize.Value,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center,
                MaxLines = 1
            };
            Children.Add(_categoryLabel);

            _bottomBoxView = new BoxView
            {
                BackgroundColor = Color.White

            };
            Children.Add(_bottomBoxView);
            Padding = new Thickness(CynenoDesignOneTap.CategoryItemPaddingHorizontal.Value, 0);

            var tapGesture = new TapGestureRecognizer();
            tapGesture.Tapped += OnTapped;
            GestureRecognizers.Add(tapGesture);
            // Binding paths resolve against the BindingContext, which must expose Text and
            // Selected properties, as DFCTextWithSelectedViewModel does.
            SetBinding(SelectedProperty, new Binding("Selected", BindingMode.Default));
            SetBinding(TextProperty, new Binding("Text", BindingMode.Default));
        }

        private void OnTapped(object sender, EventArgs e)
        {
            // Taps on an item that is already selected are ignored, so repeated taps cause no
            // extra SetValue call.
            if (Selected)
                return;
            Selected = true;
        }

        public override void DFAUpdate()
        {
            _categoryLabel.Text = Text?.ToUpper();
            // Unselected items are dimmed to 30% opacity and lose the underline bar.
            _categoryLabel.Opacity = Selected ? 1 : 0.3;
            _bottomBoxView.IsVisible = Selected;
        }

        protected override SizeRequest OnMeasure(double widthConstraint, double heightConstraint)
        {
            var minSize = new Size();
            var size = new Size();
            // The label is measured against the full device width, so its natural one-line width
            // sets the item width; widthConstraint and heightConstraint are not used.
            var width = _categoryLabel.Measure(DFDevice.DeviceWidth, CynenoDesignOneTap.CategorySelectLayout.Height).Request.Width;
            minSize.Width = size.Width = width;

            minSize.Height = size.Height = CynenoDesignOneTap.CategorySelectLayout.Height;
            return new SizeRequest(minSize, size);
        }

        protected override void LayoutChildren(double x, double y, double width, double height)
        {
            // The bar is centred horizontally: for example, a width of 100 and a bar width of 40
            // give an x offset of 30.
            _bottomBoxView.Layout(
                CynenoDesignOneTap.CategoryBottomView.RectangleInLayoutFromBottom(
                    x + (width - CynenoDesignOneTap.CategoryBottomView.Width) * 0.5, y, width, height
                )
            );

            // The label fills the whole area with centred text, so it overlaps the bar's region.
            _categoryLabel.Layout(new Rectangle(x, y, width, height));
        }
    }
}
