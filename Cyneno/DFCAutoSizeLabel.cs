using System;
using System.Runtime.CompilerServices;
using Xamarin.Forms;

namespace Cyneno
{
    /// <summary>
    /// Label that shrinks its font from maxFontSize down to minFontSize until the text fits
    /// width x height in at most maxLines lines.
    /// </summary>
    public class DFCAutoSizeLabel : Label
    {
        private const double FontStep = 0.5;
        private readonly double _width;
        private readonly double _height;
        private readonly double _maxFontSize;
        private readonly double _minFontSize;
        private readonly int _maxLines;

        public DFCAutoSizeLabel(double width, double height, double maxFontSize, double minFontSize, int maxLines = 1)
        {
            _width = width;
            _height = height;
            _maxFontSize = maxFontSize;
            _minFontSize = Math.Min(minFontSize, maxFontSize);
            _maxLines = maxLines;
            MaxLines = maxLines;
            FontSize = maxFontSize;
        }

        protected override void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);
            if (propertyName == TextProperty.PropertyName)
            {
                FitFontSize();
            }
        }

        private void FitFontSize()
        {
            var size = _maxFontSize;
            while (size - FontStep >= _minFontSize && !Fits(size))
            {
                size -= FontStep;
            }
            FontSize = size;
        }

        /// <summary>
        /// Estimates the text size: a character is about 0.55 of the font size wide and a line
        /// 1.2 of it high.
        /// </summary>
        private bool Fits(double fontSize)
        {
            var charsPerLine = Math.Max(1, (int)(_width / (fontSize * 0.55)));
            var lines = 0;
            foreach (var line in (Text ?? "").Split('\n'))
            {
                lines += Math.Max(1, (line.Length + charsPerLine - 1) / charsPerLine);
            }
            return lines <= _maxLines && lines * fontSize * 1.2 <= _height;
        }
    }
}
