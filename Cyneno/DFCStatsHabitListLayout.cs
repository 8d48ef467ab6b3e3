/*
 * Builds a vertically scrolling stack of habit rows. OnAppearing rebuilds it from the habit models
 * in DFAItemModelManager through RegisterHabitItemView, which appends one row, and LayoutChildren
 * gives the scroll view the layout's whole area.
 */
using Xamarin.Forms;

namespace Cyneno
{
    /// <summary>
    /// Scrolling list of the weekly habit status: one DFCStatsHabitItemLayout per habit, rebuilt
    /// on each appearance for the pivot day's week.
    /// </summary>
    public class DFCStatsHabitListLayout : DFALayout
    {
        private readonly ScrollView _scrollView;
        private readonly StackLayout _stackLayout;

        public DFCStatsHabitListLayout()
        {
            // Zero spacing makes the rows sit flush against each other.
            _stackLayout = new StackLayout { Spacing = 0 };
            _scrollView = new ScrollView { Content = _stackLayout };
            Children.Add(_scrollView);
        }

        public override void OnAppearing()
        {
            // Clearing first keeps rows from doubling when the page appears again.
            _stackLayout.Children.Clear();
            foreach (var habit in DFAItemModelManager.Instance.GetItemModelList(DFConstants.ITEMTYPE_HABIT))
            {
                RegisterHabitItemView(new DFCStatsHabitItemLayout(habit));
            }
        }

        public void RegisterHabitItemView(DFCStatsHabitItemLayout item)
        {
            _stackLayout.Children.Add(item);
        }

        protected override void LayoutChildren(double x, double y, double width, double height)
            => _scrollView.Layout(new Rectangle(x, y, width, height));
    }
}
