/*
 * Root layout for the purple theme that stacks three children: a page contents layout holding the
 * navigation stack, a busy indicator, and the shared popup layout. Navigation calls and dialog
 * requests are forwarded to the contents and popup layouts. The back button goes first to an
 * active popup and then to the page stack. On each layout pass the contents (and an active popup)
 * fill the whole area. The indicator is positioned only while it is running, and the popup is
 * shown or hidden according to its Active flag.
 */
using Cyneno;
using System;
using Xamarin.Forms;


namespace Cyneno
{
    public class CynenoPurpleMainLayout : DFALayout, IPressBackButton
    {
        private static CynenoPurpleMainLayout _instance;
        public static CynenoPurpleMainLayout Instance
        {
            get
            {
                // Built on the first read and reused afterwards.
                return _instance ?? (_instance = new CynenoPurpleMainLayout());
            }
        }

        private readonly DFCPageContentsLayout _pageContentsLayout;
        private readonly ActivityIndicator _signInActivityIndicator;
        
        public CynenoPurpleMainLayout()
        {
            this.BackgroundColor = Color.Transparent;

            _pageContentsLayout = new DFCPageContentsLayout();
            this.Children.Add(_pageContentsLayout);

            _signInActivityIndicator = new ActivityIndicator()
            {
                Color = DFTheme.ColorMenuPurpleText,
                IsRunning = false,
                IsVisible = false,
                Opacity = 0.8
            };
            this.Children.Add(_signInActivityIndicator);
            
            // Added last, so the popup is drawn above both the pages and the indicator.
            this.Children.Add(CynenoPopupLayout.Instance);
        }
        
        /// <summary>
        /// async void, so callers continue before the push finishes and get no task to await.
        /// </summary>
        public async void PushLayout(DFALayout layout)
        {
            await _pageContentsLayout.PushLayout(layout);
        }
        
        public void UpdateRectangle()
        {
            _pageContentsLayout.UpdateRectangle();
        }

        public void SetActivityIndicator(bool busy)
        {
            if (busy)
            {
                _signInActivityIndicator.IsVisible = true;
                _signInActivityIndicator.IsRunning = true;
            }
            else
            {
                _signInActivityIndicator.IsVisible = false;
                _signInActivityIndicator.IsRunning = false;
            }
            
            // A new layout pass is needed because LayoutChildren only positions the indicator
            // while it is running, so turning it on must trigger placement.
            UpdateChildrenLayout();
        }
        
        public void DisplayAlert(string title, string text, string yes, string no, EventHandler callback)
        {
            CynenoPopupLayout.Instance.DisplayAlert(title, text, yes, no, callback);
        }
        
        public void DisplayScrollDialogWithText(string text)
        {
            CynenoPopupLayout.Instance.DisplayScrollDialogWithText(text);
        }

        public void DisplayScrollDialogWithFormattedText(FormattedString formattedText)
        {
            CynenoPopupLayout.Instance.DisplayScrollDialogWithFormattedText(formattedText);
        }
        
        public void DisplaySimpleDialog(string text)
        {
            CynenoPopupLayout.Instance.DisplaySimpleDialog(text);
        }
        
        public void DisplayAlertWithCheckBox(string title, string text, string yes, string no, string checkBoxMessage, EventHandler callback)
        {
            CynenoPopupLayout.Instance.DisplayAlertWithCheckBox(title, text, yes, no, checkBoxMessage, callback);
        }
        
        /// <summary>
        /// Returns true when the press was consumed, so the caller can skip its default back
        /// handling.
        /// </summary>
        bool IPressBackButton.PressBackButton()
        {
            // Popup
            if (CynenoPopupLayout.Instance.Active && ((IPressBackButton) CynenoPopupLayout.Instance).PressBackButton())
            {
                // An active popup that handles the press stops it here, so the page underneath is
                // not popped as well.
                return true;     
            }
            
            // No popup handled it, so the page stack decides, for example by popping its top
            // layout.
            return ((IPressBackButton) _pageContentsLayout).PressBackButton();
        }
        
        public void RefreshLayout()
        {
            _pageContentsLayout.RefreshLayout();
        }

        public string ForDebugGetTopLayoutType()
        {
            return _pageContentsLayout.ForDebugGetTopLayoutType();
        }

        /// <summary>
        /// The contents call is not awaited, so this returns as soon as the pop has started.
        /// </summary>
        public async void PopToLayout(DFALayout layout)
        {
            _pageContentsLayout.PopToLayout(layout);
        }
        
        /// <summary>
        /// The optional layout is passed through unchanged, including null.
        /// </summary>
        public async void PopLayout(DFALayout layout = null)
        {
            await _pageContentsLayout.PopLayout(layout);
        }

        public async void PopToRoot()
        {
            _pageContentsLayout.PopToRoot();
        }
        
        /// <summary>
        /// For example, with width 360 and height 640 the contents fill the whole 360 by 640
        /// rectangle, and an active popup covers the same area on top.
        /// </summary>
        protected override void LayoutChildren(double x, double y, double width, double height)
        {
            _pageContentsLayout.Layout(new Rectangle(x, y, width, height));
            
            // While stopped, the indicator gets no new bounds; it stays hidden because
            // SetActivityIndicator clears IsVisible together with IsRunning.
            if (_signInActivityIndicator.IsRunning)
            {
                _signInActivityIndicator.Layout(CynenoLoading.CynenoLoadingActivityIndicator.RectangleInLayoutFromBottom(x, y, width, height));
            }

            // Popup visibility follows Active only on a layout pass, so a change to Active is not
            // shown until the next one.
            if (CynenoPopupLayout.Instance.Active)
            {
                CynenoPopupLayout.Instance.Layout(new Rectangle(x, y, width, height));
                CynenoPopupLayout.Instance.IsVisible = true;
            }
            else
            {
                CynenoPopupLayout.Instance.IsVisible = false;
            }
        }
    }
}
