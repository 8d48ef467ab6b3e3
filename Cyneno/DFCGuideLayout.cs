using System;

namespace Cyneno
{
    /// <summary>
    /// Base of the theme guides: full-screen pages shown in CynenoPopupLayout. Leaving the last
    /// page forward (or skipping) reports true, going back from the first page reports false;
    /// either way Completed closes the popup layer first.
    /// </summary>
    public abstract class DFCGuideLayout : DFALayout, IPressBackButton
    {
        public event EventHandler Completed;

        private EventHandler<DFCBooleanEventArgs> _callback;

        protected int PageIndex { get; private set; }

        protected abstract int PageCount { get; }

        /// <summary>
        /// Shows the page at index (0 to PageCount - 1).
        /// </summary>
        protected abstract void ShowPage(int index);

        public void ShowPopup()
        {
            _callback = null;
            OpenPage(0);
        }

        public void ShowPopupInIntroLayout(EventHandler<DFCBooleanEventArgs> callback)
        {
            _callback = callback;
            OpenPage(0);
        }

        public void ShowLastPopupInIntroLayout(EventHandler<DFCBooleanEventArgs> callback)
        {
            _callback = callback;
            OpenPage(PageCount - 1);
        }

        private void OpenPage(int index)
        {
            PageIndex = index;
            ShowPage(index);
            IsVisible = true;
        }

        protected void OnTapNext(object sender, EventArgs e)
        {
            if (PageIndex < PageCount - 1)
            {
                OpenPage(PageIndex + 1);
            }
            else
            {
                Finish(true);
            }
        }

        protected void OnTapSkip(object sender, EventArgs e)
        {
            Finish(true);
        }

        private void Finish(bool result)
        {
            var callback = _callback;
            _callback = null;
            Completed?.Invoke(this, EventArgs.Empty);
            callback?.Invoke(this, new DFCBooleanEventArgs(result));
        }

        /// <summary>
        /// Back steps to the previous page; on the first page it closes the guide with false.
        /// </summary>
        bool IPressBackButton.PressBackButton()
        {
            if (PageIndex > 0)
            {
                OpenPage(PageIndex - 1);
            }
            else
            {
                Finish(false);
            }

            return true;
        }
    }
}
