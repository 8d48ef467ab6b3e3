using Xamarin.Forms;

namespace Cyneno
{
    /// <summary>
    /// Row templates of DFCTodayLayout's list: a task row for tasks, a habit row otherwise.
    /// </summary>
    public class DFCItemCollectionViewDataTemplateSelector : DataTemplateSelector
    {
        private readonly DataTemplate _habitTemplate = new DataTemplate(() => new DFCTodayItemLayout(DFConstants.ITEMTYPE_HABIT));
        private readonly DataTemplate _taskTemplate = new DataTemplate(() => new DFCTodayItemLayout(DFConstants.ITEMTYPE_TASK));

        protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
        {
            return (item as DFAItemViewModel)?.Type == DFConstants.ITEMTYPE_TASK ? _taskTemplate : _habitTemplate;
        }
    }
}
