/*
 * Draws one menu tile from a background picture, an icon, a bold title and a "done/total" label at
 * fixed offsets. Every child is input-transparent, so a tap reaches whatever gesture the owner
 * puts on the tile itself. The two counts start from the constructor's text. They can later be
 * changed through Count and TotalCount, each of which rewrites the label at once.
 */
using Xamarin.Forms;

namespace Cyneno
{
    /// <summary>
    /// Menu tile: picture, icon, title and "done/total" counts. The menu attaches the tap to the
    /// tile, so the parts take no input.
    /// </summary>
    public class DFCMenuButtonLayout : DFALayout
    {
        private readonly Image _buttonImage;
        private readonly Image _icon;
        private readonly Label _title;
        private readonly Label _counts;
        private int _count;
        private int _totalCount;

        /// <summary>
        /// Setting either count rewrites the label; e.g. Count = 3 with TotalCount = 10 shows
        /// "3/10".
        /// </summary>
        public int Count
        {
            get => _count;
            set
            {
                _count = value;
                UpdateCounts();
            }
        }

        public int TotalCount
        {
            get => _totalCount;
            set
            {
                _totalCount = value;
                UpdateCounts();
            }
        }

        /// <summary>
        /// The counts come as numbers in text, e.g. "0" and "10".
        /// </summary>
        public DFCMenuButtonLayout(string buttonImageUri, string iconUri, string title, string count, string totalCount)
        {
            BackgroundColor = Color.Transparent;

            _buttonImage = new Image
            {
                Source = buttonImageUri,
                Aspect = Aspect.Fill,
                InputTransparent = true
            };
            Children.Add(_buttonImage);

            _icon = new Image
            {
                Source = iconUri,
                Aspect = Aspect.AspectFit,
                InputTransparent = true
            };
            Children.Add(_icon);

            _title = new Label
            {
                TextColor = DFTheme.ColorLightText,
                FontFamily = DFUtility.GetFontFamilyBold(),
                FontSize = 15,
                VerticalTextAlignment = TextAlignment.Center,
                Text = title,
                InputTransparent = true
            };
            Children.Add(_title);

            _counts = new Label
            {
                TextColor = DFTheme.ColorLightText,
                FontFamily = DFUtility.GetRubikFontFamilyMedium(),
                FontSize = 20,
                VerticalTextAlignment = TextAlignment.Center,
                InputTransparent = true
            };
            Children.Add(_counts);

            // int.Parse throws a FormatException for text that is not a whole number, such as
            // "ten", so the constructor fails rather than building the tile.
            _count = int.Parse(count);
            _totalCount = int.Parse(totalCount);
            // Needed once here because the fields are set directly, bypassing the setters that
            // normally refresh the label.
            UpdateCounts();
        }

        private void UpdateCounts()
        {
            _counts.Text = _count + "/" + _totalCount;
        }

        /// <summary>
        /// Fixed places on the 104x124 tile.
        /// </summary>
        protected override void LayoutChildren(double x, double y, double width, double height)
        {
            _buttonImage.Layout(new Rectangle(x, y, width, height));
            // The icon is a 28 by 28 square 12 in and 14 down, so it spans y 14 to 42, above the
            // title.
            _icon.Layout(new Rectangle(x + 12, y + 14, 28, 28));
            // Title and counts keep a 12 margin on both sides, so on a 104-wide tile they get 80;
            // the title spans y 52 to 76 and the counts 80 to 108, leaving 16 below on a 124-high
            // tile.
            _title.Layout(new Rectangle(x + 12, y + 52, width - 24, 24));
            _counts.Layout(new Rectangle(x + 12, y + 80, width - 24, 28));
        }
    }
}
