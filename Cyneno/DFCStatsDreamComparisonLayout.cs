/*
 * Shows the dreams completed against the dreams still to do, as two figure lines under a bar split
 * into two colored parts. The constructor builds the header, the bar grid and the labels inside a
 * padded StackLayout, which handles all measuring and layout. OnAppearing reads the counts from
 * DFAItemHistoryManager.Instance, then rewrites both texts and the star widths of the two bar
 * columns. The figures are therefore blank, and the bar is split in half, until OnAppearing has
 * run.
 */
using System;
using Cyneno.Localization;
using Xamarin.Forms;

namespace Cyneno
{
    /// <summary>
    /// Stats section comparing dreams done with dreams still to do, as figures and a two-part bar.
    /// </summary>
    public class DFCStatsDreamComparisonLayout : DFALayout
    {
        private readonly StackLayout _stackLayout;
        private readonly Label _doneLabel;
        private readonly Label _toDoLabel;
        private readonly ColumnDefinition _doneColumn;
        private readonly ColumnDefinition _toDoColumn;

        public DFCStatsDreamComparisonLayout()
        {
            BackgroundColor = Color.White;

            // The columns are kept as fields so OnAppearing can resize them; both start at one
            // star, which gives an even split.
            _doneColumn = new ColumnDefinition { Width = GridLength.Star };
            _toDoColumn = new ColumnDefinition { Width = GridLength.Star };
            var bar = new Grid
            {
                ColumnSpacing = 0,
                HeightRequest = CynenoDesignItemDetail.DreamProgress.Height,
                ColumnDefinitions = { _doneColumn, _toDoColumn }
            };
            // The left part (column 0) shows the done share, and the right part (column 1) shows
            // the to-do share.
            bar.Children.Add(new BoxView { BackgroundColor = DFTheme.ColorDreamDetailMilestoneProgress }, 0, 0);
            bar.Children.Add(new BoxView { BackgroundColor = DFTheme.ColorItemProgressBackground }, 1, 0);

            _stackLayout = new StackLayout
            {
                Padding = new Thickness(CynenoDesignItemDetail.DreamSubItemMarginHorizontal.Value, CynenoDesignItemDetail.DreamSubItemMarginVerticalLarge.Value),
                Children =
                {
                    new Label
                    {
                        Text = LocalString.Dream_progress_text,
                        TextColor = DFTheme.ColorStatsDetailPageTitleText,
                        FontFamily = DFUtility.GetRubikFontFamilyMedium(),
                        FontSize = CynenoDesignStats.StatsTaskCompletedGroupHeaderDateLabelFontSize.Value
                    },
                    bar,
                    (_doneLabel = CreateFigureLabel()),
                    (_toDoLabel = CreateFigureLabel())
                }
            };
            Children.Add(_stackLayout);
        }

        private static Label CreateFigureLabel() => new Label
        {
            TextColor = DFTheme.ColorListDarkText,
            FontFamily = DFUtility.GetRubikFontFamily(),
            FontSize = CynenoDesignStats.StatsTaskCompletedDescriptionLabelFontSize.Value
        };

        public override void OnAppearing()
        {
            var history = DFAItemHistoryManager.Instance;
            var done = history.NumDreamCompleted();
            var toDo = history.NumDreamToDo();
            // The percentage is PercentDreamCompleted times 100, rounded; for example, 0.123 gives
            // 12%.
            _doneLabel.Text = $"{LocalString.Done_text}  {done} ({Math.Round(history.PercentDreamCompleted() * 100)}%)";
            // No resource names dreams to do.
            _toDoLabel.Text = $"To do  {toDo}";
            // With no dream at all both parts stay equal.
            _doneColumn.Width = new GridLength(done + toDo == 0 ? 1 : done, GridUnitType.Star);
            // With 3 done and 1 to do, the columns become 3* and 1*, so the done part takes three
            // quarters of the bar. With both counts at 0, the 1 guard keeps two equal parts.
            _toDoColumn.Width = new GridLength(done + toDo == 0 ? 1 : toDo, GridUnitType.Star);
        }

        protected override SizeRequest OnMeasure(double widthConstraint, double heightConstraint)
            => _stackLayout.Measure(widthConstraint, heightConstraint);

        protected override void LayoutChildren(double x, double y, double width, double height)
            => _stackLayout.Layout(new Rectangle(x, y, width, height));
    }
}
