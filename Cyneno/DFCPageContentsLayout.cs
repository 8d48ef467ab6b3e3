using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Cyneno
{
    /// <summary>
    /// Page stack of CynenoPurpleMainLayout. Its root is DFCPurpleIntroLayout; only the top
    /// layout is visible, and it gets OnAppearing each time it comes to the top.
    /// </summary>
    public class DFCPageContentsLayout : DFALayout, IPressBackButton
    {
        private readonly List<DFALayout> _layouts = new List<DFALayout>();

        private DFALayout Top => _layouts.Count > 0 ? _layouts[_layouts.Count - 1] : null;

        public DFCPageContentsLayout()
        {
            BackgroundColor = Color.Transparent;
            AddLayout(DFCPurpleIntroLayout.Instance);
        }

        /// <summary>
        /// A layout already in the stack is moved to the top.
        /// </summary>
        public Task PushLayout(DFALayout layout)
        {
            if (layout != null)
            {
                RemoveLayout(layout);
                AddLayout(layout);
                layout.OnAppearing();
            }
            return Task.CompletedTask;
        }

        /// <summary>
        /// Removes the layout, or the top one when null (never the last one then). When the top is
        /// removed, the layout below appears again.
        /// </summary>
        public Task PopLayout(DFALayout layout)
        {
            if (layout == null && _layouts.Count > 1)
            {
                layout = Top;
            }
            if (layout != null && _layouts.Contains(layout))
            {
                var wasTop = layout == Top;
                RemoveLayout(layout);
                if (wasTop)
                {
                    ShowTop();
                }
            }
            return Task.CompletedTask;
        }

        /// <summary>
        /// Removes every layout above the given one, which then appears again.
        /// </summary>
        public void PopToLayout(DFALayout layout)
        {
            if (!_layouts.Contains(layout) || layout == Top)
            {
                return;
            }
            while (Top != layout)
            {
                RemoveLayout(Top);
            }
            ShowTop();
        }

        /// <summary>
        /// Leaves only the intro layout.
        /// </summary>
        public void PopToRoot()
        {
            while (_layouts.Count > 0)
            {
                RemoveLayout(Top);
            }
            AddLayout(DFCPurpleIntroLayout.Instance);
            ShowTop();
        }

        public void UpdateRectangle()
        {
            UpdateChildrenLayout();
        }

        public void RefreshLayout()
        {
            Top?.OnAppearing();
        }

        public string ForDebugGetTopLayoutType()
        {
            return Top?.GetType().Name ?? "";
        }

        /// <summary>
        /// The top layout handles the press when it can; otherwise it is popped, unless it is the
        /// only one.
        /// </summary>
        bool IPressBackButton.PressBackButton()
        {
            var top = Top;
            if (top is IPressBackButton pressBackButton)
            {
                return pressBackButton.PressBackButton();
            }
            if (_layouts.Count > 1)
            {
                PopLayout(top);
                return true;
            }
            return false;
        }

        private void AddLayout(DFALayout layout)
        {
            if (Top != null)
            {
                Top.IsVisible = false;
            }
            _layouts.Add(layout);
            layout.IsVisible = true;
            if (!Children.Contains(layout))
            {
                Children.Add(layout);
            }
            else
            {
                RaiseChild(layout);
            }
            if (Width > 0 && Height > 0)
            {
                layout.Layout(new Rectangle(0, 0, Width, Height));
            }
        }

        private void RemoveLayout(DFALayout layout)
        {
            if (_layouts.Remove(layout))
            {
                Children.Remove(layout);
            }
        }

        private void ShowTop()
        {
            var top = Top;
            if (top == null)
            {
                return;
            }
            top.IsVisible = true;
            if (!Children.Contains(top))
            {
                Children.Add(top);
            }
            top.OnAppearing();
        }

        protected override void LayoutChildren(double x, double y, double width, double height)
        {
            foreach (var layout in _layouts)
            {
                layout.Layout(new Rectangle(x, y, width, height));
            }
        }
    }
}
