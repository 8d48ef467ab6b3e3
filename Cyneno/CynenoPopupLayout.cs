/*
 * Hosts the app's modal popups in one overlay: a tap-to-dismiss background, a dialog panel, a
 * fast-login panel, and alert, scroll-alert, day-of-week, guide, habit-link and task-link panels
 * that are created on first use. Each Display method creates its panel if needed, hides every
 * panel through HidePopups, sets Active and IsVisible, then hands its arguments to the panel's
 * show call. LayoutChildren places only the first visible panel in a fixed priority order, over a
 * full-size background. Panel completion, background taps, cancel events and the back button all
 * end in OnTouchBackground, which hides everything and clears Active.
 */
using System;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Cyneno {
	public class CynenoPopupLayout : DFALayout, IPressBackButton {
        #region - singleton -

        /// <summary>
        /// Created on first access; every later call returns the same overlay, so all callers share
        /// one set of child panels and one Active flag.
        /// </summary>
        public static CynenoPopupLayout Instance {
            get {
                if (_instance == null) _instance = new CynenoPopupLayout();
                return _instance;
            }
        }
        private static CynenoPopupLayout _instance;

        #endregion

        /// <summary>
        /// Gates LayoutChildren: the background and panels are placed only while this is true.
        /// Every Display method sets it and OnTouchBackground clears it.
        /// </summary>
        public bool Active { get; set; }

        /// <summary>
        /// Tapping either box closes the whole overlay through OnTouchBackground.
        /// </summary>
        BoxView BackgroundBoxWhite { get; set; }
        BoxView BackgroundBoxDark { get; set; }

        /// <summary>
        /// DialogLayout and FastLoginLayout are built in the constructor and used without null
        /// checks. The other panels stay null until their Display method first runs, which is why
        /// every other access checks for null.
        /// </summary>
        private DFCDialogLayout DialogLayout { get; set; }

        
        private DFCPurpleHabitEditDayOfWeekLayout DayOfWeekLayout { get; set; }
        DFCPurpleAlertLayout AlertLayout { get; set; }
        private DFCPurpleScrollAlertLayout _scrollAlertLayout;
        DFCPurpleFastLoginLayout FastLoginLayout { get; set; }


        DFCGuideLayout _guideLayout;

        DFCPopupHabitLinkLayout _habitLinkLayout;
        DFCPopupTaskLinkLayout _taskLinkLayout;
        /// <summary>
        /// Private, so Instance is the only way to create it. The background boxes are added before
        /// any panel, so panels sit above them in the child list. HidePopups at the end leaves
        /// every child hidden until a Display call.
        /// </summary>
        private CynenoPopupLayout() {
			BackgroundColor = Color.Transparent;

            // Lets the overlay take touches while it is visible, so the background taps can
            // register.
            InputTransparent = false;

            Active = false;

            BackgroundBoxWhite = new BoxView { BackgroundColor = DFTheme.ColorPopupBackground };
            Children.Add(BackgroundBoxWhite);
            TapGestureRecognizer g = new TapGestureRecognizer();
            g.Tapped += OnTouchBackground;
            BackgroundBoxWhite.GestureRecognizers.Add(g);

            BackgroundBoxDark = new BoxView { BackgroundColor = DFTheme.ColorStatsBackground };
            Children.Add(BackgroundBoxDark);
            g = new TapGestureRecognizer();
            g.Tapped += OnTouchBackground;
            BackgroundBoxDark.GestureRecognizers.Add(g);

            DialogLayout = new DFCDialogLayout();
            DialogLayout.OnCompleted += OnCompleted;
            Children.Add(DialogLayout);

            FastLoginLayout = new DFCPurpleFastLoginLayout();
            FastLoginLayout.OnCompleted += OnCompleted;
            Children.Add(FastLoginLayout);
            FastLoginLayout.IsVisible = false;

            HidePopups();
        }

		/// <summary>
		/// Null checks cover panels not yet created. Running this before each show means no panel
		/// from an earlier popup stays visible. It does not touch Active or the overlay's own
		/// visibility.
		/// </summary>
		private void HidePopups() {
            if (DialogLayout != null) DialogLayout.IsVisible = false;
            if (FastLoginLayout != null) FastLoginLayout.IsVisible = false;
            if (DayOfWeekLayout != null) DayOfWeekLayout.IsVisible = false;
            if (_scrollAlertLayout != null) _scrollAlertLayout.IsVisible = false;
            if (AlertLayout != null) AlertLayout.IsVisible = false;
            if (_habitLinkLayout != null) _habitLinkLayout.IsVisible = false;
            if (_taskLinkLayout != null) _taskLinkLayout.IsVisible = false;

            if (BackgroundBoxWhite != null) BackgroundBoxWhite.IsVisible = false;
            if (BackgroundBoxDark != null) BackgroundBoxDark.IsVisible = false;
            if (_guideLayout != null) _guideLayout.IsVisible = false;
        }

        /// <summary>
        /// Shared handler for every panel's completion event; it closes the whole overlay, not just
        /// the panel that raised it.
        /// </summary>
        private void OnCompleted(object sender, EventArgs e) {
            ClosePopup();
        }

        /// <summary>
        /// The guide panel comes from the theme factory and is created only on the first call.
        /// </summary>
        public void DisplayGuideLayout() {
	        if (_guideLayout == null) InitGuideLayout();

	        HidePopups();

            Active = true;
            IsVisible = true;
            
            _guideLayout.ShowPopup();
        }
		
		/// <summary>
		/// The callback is handed to the guide panel; this class never invokes it.
		/// </summary>
		public void DisplayGuideLayoutInIntroLayout(EventHandler<DFCBooleanEventArgs> callback) {
		    if (_guideLayout == null) InitGuideLayout();

		    HidePopups();

		    Active = true;
		    IsVisible = true;

		    _guideLayout.ShowPopupInIntroLayout(callback);
		}

		public void DisplayGuideLayoutLastPage(EventHandler<DFCBooleanEventArgs> callback) {
		    if (_guideLayout == null) InitGuideLayout();

		    HidePopups();

		    Active = true;
		    IsVisible = true;

		    _guideLayout.ShowLastPopupInIntroLayout(callback);
		}
		/// <summary>
		/// Runs only while _guideLayout is null, so Completed is subscribed once and later calls
		/// reuse the same panel.
		/// </summary>
		private void InitGuideLayout() {
		    _guideLayout = DFCLayoutThemeFactory.Instance.GetGuideLayout();

		    _guideLayout.Completed += OnCompleted;
		    Children.Add(_guideLayout);
		}
		/// <summary>
		/// No creation step: FastLoginLayout already exists from the constructor.
		/// </summary>
		public void DisplayFastLoginLayout() {
            HidePopups();

            Active = true;
            IsVisible = true;
            
            FastLoginLayout.ShowPopup();
            InvalidateLayout();
        }

        /// <summary>
        /// The panel is created, hooked to OnCompleted and added as a child only once, so the
        /// handler never stacks on repeated calls.
        /// </summary>
        public void DisplaySimpleDialog(string text) {
            if (AlertLayout == null) {
                AlertLayout = new DFCPurpleAlertLayout();
                AlertLayout.OnCompleted += OnCompleted;
                Children.Add(AlertLayout);
            }

            HidePopups();

            Active = true;
            IsVisible = true;
            
            AlertLayout.ShowPopup(text);
            InvalidateLayout();
        }

        /// <summary>
        /// Shares one scroll-alert panel with DisplayScrollDialogWithFormattedText; the two methods
        /// differ only in the show call.
        /// </summary>
        public void DisplayScrollDialogWithText(string text) {
	        if (_scrollAlertLayout == null) {
                _scrollAlertLayout = new DFCPurpleScrollAlertLayout();
                _scrollAlertLayout.OnCompleted += OnCompleted;
                Children.Add(_scrollAlertLayout);
            }

            HidePopups();

            Active = true;
            IsVisible = true;

            _scrollAlertLayout.ShowPopupWithText(text);
            InvalidateLayout();
        }

        public void DisplayScrollDialogWithFormattedText(FormattedString formattedText) {
	        if (_scrollAlertLayout == null) {
                _scrollAlertLayout = new DFCPurpleScrollAlertLayout();
                _scrollAlertLayout.OnCompleted += OnCompleted;
                Children.Add(_scrollAlertLayout);
            }

            HidePopups();

            Active = true;
            IsVisible = true;

            _scrollAlertLayout.ShowPopupWithFormattedText(formattedText);
            InvalidateLayout();
        }

        public void DisplayDayOfWeek() {
            if (DayOfWeekLayout == null) {
                DayOfWeekLayout = new DFCPurpleHabitEditDayOfWeekLayout();
                DayOfWeekLayout.OnCompleted += OnCompleted;
                Children.Add(DayOfWeekLayout);
            }

            HidePopups();

            Active = true;
            IsVisible = true;
            
            DayOfWeekLayout.ShowPopup();
            InvalidateLayout();
        }

        /// <summary>
        /// Canceled goes to OnTouchBackground, so cancelling closes the overlay just as a
        /// background tap does. The idItem and callback go to the panel.
        /// </summary>
        public void DisplayHabitLink(string idItem, EventHandler<DFCBooleanEventArgs> callback) {
            if (_habitLinkLayout == null) {
                _habitLinkLayout = new DFCPopupHabitLinkLayout();
                _habitLinkLayout.Completed += OnCompleted;
                _habitLinkLayout.Canceled += OnTouchBackground;
                Children.Add(_habitLinkLayout);
            }
            HidePopups();

            Active = true;
            IsVisible = true;

            _habitLinkLayout.ShowPopup(idItem, callback);
            InvalidateLayout();
        }
        public void DisplayTaskLink(string idItem, EventHandler<DFCBooleanEventArgs> callback) {
            if (_taskLinkLayout == null) {
                _taskLinkLayout = new DFCPopupTaskLinkLayout();
                _taskLinkLayout.Completed += OnCompleted;
                _taskLinkLayout.Canceled += OnTouchBackground;
                Children.Add(_taskLinkLayout);
            }
            HidePopups();

            Active = true;
            IsVisible = true;

            _taskLinkLayout.ShowPopup(idItem, callback);
            InvalidateLayout();
        }

        /// <summary>
        /// Plain and checkbox alerts both reuse the single DialogLayout. The callback goes to the
        /// panel, and the overlay closes through OnCompleted.
        /// </summary>
        public void DisplayAlert(string title, string text, string yes, string no, EventHandler callback) {
            HidePopups();
            
            Active = true;
            IsVisible = true;
            
            DialogLayout.ShowPopup(title, text, yes, no, callback);
            InvalidateLayout();
        }

        public void DisplayAlertWithCheckBox(string title, string text, string yes, string no, string checkBoxMessage, EventHandler callback) {
            HidePopups();

            Active = true;
            IsVisible = true;

            DialogLayout.ShowPopupWithCheckBox(title, text, yes, no, checkBoxMessage, callback);
            InvalidateLayout();
        }

        /// <summary>
        /// Both arguments are ignored. Clearing Active stops LayoutChildren from placing anything,
        /// and hiding the overlay removes it from view.
        /// </summary>
        public void OnTouchBackground(object sender, EventArgs e) {
            HidePopups();

            Active = false;
            IsVisible = false;
        }

        public void ClosePopup() {
            OnTouchBackground(this, EventArgs.Empty);            
        }
        /// <summary>
        /// A visible guide gets the first chance; if it handles the press, the overlay stays open.
        /// Otherwise, visible link panels are told about the press and their results are ignored,
        /// then the overlay closes. The method returns true on every path.
        /// </summary>
        bool IPressBackButton.PressBackButton() {
            if (_guideLayout != null && _guideLayout.IsVisible == true) {
                if (((IPressBackButton)_guideLayout).PressBackButton()) {
                    return true;
                }
            }


            if (_habitLinkLayout != null && _habitLinkLayout.IsVisible) {
                ((IPressBackButton)_habitLinkLayout).PressBackButton();
            }
            if (_taskLinkLayout != null && _taskLinkLayout.IsVisible) {
                ((IPressBackButton)_taskLinkLayout).PressBackButton();
            }

            ClosePopup();
            return true;
        }

        /// <summary>
        /// While Active, the background is hidden when the guide is visible, since the guide fills
        /// the whole area itself; otherwise the white box fills the area. Then only the first
        /// visible panel in this order is raised and placed: dialog, day-of-week, scroll alert,
        /// alert, fast login, guide, habit link, task link.
        /// </summary>
        protected override void LayoutChildren(double x, double y, double width, double height) {

            if (Active == true) {
                
                if (_guideLayout != null && _guideLayout.IsVisible == true) {
                    BackgroundBoxWhite.IsVisible = false;
                    BackgroundBoxDark.IsVisible = false;
                }
                else {
                    BackgroundBoxDark.IsVisible = false;
                    BackgroundBoxWhite.IsVisible = true;
                    BackgroundBoxWhite.Layout(new Rectangle(x, y, width, height));
                }


                if (DialogLayout.IsVisible) {
                    RaiseChild(DialogLayout);
                    // Measured with unbounded height, then placed at full width flush with the
                    // bottom edge. For example, height 800 and a desired height of 300 give a
                    // rectangle at y 500 with height 300.
                    Size desiredSize = DialogLayout.Measure(width, Double.MaxValue, MeasureFlags.None).Request;
                    DialogLayout.Layout(new Rectangle(x, height - desiredSize.Height, width, desiredSize.Height));
                }

                else if (DayOfWeekLayout != null && DayOfWeekLayout.IsVisible) {
                    RaiseChild(DayOfWeekLayout);
                    DayOfWeekLayout.Layout(CynenoDesignPopup.DayOfWeekLayout.RectangleInLayoutFromBottom(x, y, width, height));
                }
                else if (_scrollAlertLayout != null && _scrollAlertLayout.IsVisible) {
                    RaiseChild(_scrollAlertLayout);
                    // Height is capped at MaximumScrollDialogHeight, so long text is limited to
                    // that height instead of growing the panel; it is then bottom-anchored like
                    // the dialog.
                    Size desiredSize = _scrollAlertLayout.Measure(width, CynenoDesignPopup.MaximumScrollDialogHeight.Value, MeasureFlags.None).Request;
                    _scrollAlertLayout.Layout(new Rectangle(x, height - desiredSize.Height, width, desiredSize.Height));
                }
                else if (AlertLayout != null && AlertLayout.IsVisible) {
                    RaiseChild(AlertLayout);
                    Size desiredSize = AlertLayout.Measure(width, Double.MaxValue, MeasureFlags.None).Request;
                    AlertLayout.Layout(new Rectangle(x, height - desiredSize.Height, width, desiredSize.Height));
                }

                else if (FastLoginLayout.IsVisible) {
                    RaiseChild(FastLoginLayout);
                    FastLoginLayout.Layout(CynenoDesignPopup.AlertFastLogin.RectangleInLayoutFromBottom(x, y, width, height));
                }

                else if (_guideLayout != null && _guideLayout.IsVisible) {
                    // The guide, habit-link and task-link panels each take the full rectangle
                    // rather than a bottom-anchored slice.
                    RaiseChild(_guideLayout);
                    _guideLayout.Layout(new Rectangle(x, y, width, height));
                }

                else if (_habitLinkLayout != null && _habitLinkLayout.IsVisible) {
                    RaiseChild(_habitLinkLayout);
                    _habitLinkLayout.Layout(new Rectangle(x, y, width, height));
                }

                else if (_taskLinkLayout != null && _taskLinkLayout.IsVisible) {
                    RaiseChild(_taskLinkLayout);
                    _taskLinkLayout.Layout(new Rectangle(x, y, width, height));
                }
            }


            // Called whether or not Active is set, after the manual placements above.
            base.LayoutChildren(x, y, width, height);
        }
    }
}
