/*
 * Builds a menu screen as one lazily created, shared layout. The constructor creates every image,
 * label and button, stacks them as children, and wires taps to handlers that log an analytics
 * event and push a page only while the theme is Purple. Each time the screen appears, OnAppearing
 * refreshes the sub-controls and calls DFAUpdate. DFAUpdate fills in the item counts, today's goal
 * reminder, a time-of-day greeting, the quote and the profile picture. When today's status reports
 * goals left or not started, it also queues a ring pulse on the main thread, guarded by a busy
 * flag, and LayoutChildren places every child at a fixed design rectangle on each pass.
 */
using System;
using System.Threading.Tasks;
using Cyneno.Modules.Auth;
using Cyneno.Modules.Data;
using Xamarin.Forms;

namespace Cyneno {
    public class DFCMenuLayout : DFALayout {
        /// <summary>
        /// Backing field for Instance; it stays null until the first read.
        /// </summary>
        private static DFCMenuLayout _instance;
        private readonly Image _menuBackground;
        private readonly Image _menuPurpleCircle;
        private readonly Image _menuClouds;
        private readonly DFCImageButton _statsButton;
        private readonly Image _statsIcon;
        private readonly Image _menuProfile;
        /// <summary>
        /// Source string last assigned to _profileImage. SetProfilePhoto compares against it so the
        /// image is reassigned only when the path changes.
        /// </summary>
        private string _profileImageUri;
        private readonly Image _profileImage;
        private readonly DFFrame _profileImageFrame;
        private readonly DFCOneTapWizardButtonLayout _oneTapWizardButton;
        private readonly DFCOneTapWizardTooltipLayout _oneTapWizardTooltip;
        /// <summary>
        /// The two rings behind the today button. The second rests at scale 0.77 so together they
        /// read as a double ring, and TodayAnimStartAsync pulses both.
        /// </summary>
        private readonly BoxView _todayButtonShadow1;
        private readonly BoxView _todayButtonShadow2;
        private readonly Xamarin.Forms.Frame _todayButtonFrame;
        private readonly Image _todayButton;
        private readonly Image _todayButtonStatus;
        private readonly Image _quoteOpen;
        private readonly Image _quoteClose;
        private readonly DFCAutoSizeLabel _textStats;
        private readonly DFCAutoSizeLabel _textGreeting;
        private readonly DFCAutoSizeLabel _textName;
        private readonly DFCAutoSizeLabel _textGoalReminder;
        private readonly CynenoLabel _textQuoteTitle;
        private readonly CynenoLabel _textQuote;
        private readonly CynenoLabel _textQuoteAuthor;
        private readonly DFCMenuButtonLayout _dreamButton;
        private readonly DFCMenuButtonLayout _habitButton;
        private readonly DFCMenuButtonLayout _taskButton;
        private readonly Image _habitButtonShadow;
        private readonly Image _taskButtonShadow;
        private readonly Image _dreamButtonShadow;
        /// <summary>
        /// True while TodayAnimStartAsync runs. It is checked and set before the first await, so a
        /// second call during the sequence returns at once instead of interleaving its own steps.
        /// </summary>
        private bool isTodayButtonAnimationBusy;

        /// <summary>
        /// Created on first read and then reused, so every caller shares the same children,
        /// handlers and animation state; the constructor is private, so no second copy can be
        /// built.
        /// </summary>
        public static DFCMenuLayout Instance {
            get {
                if (_instance == null) {
                    _instance = new DFCMenuLayout();
                }

                return _instance;
            }
        }

        private DFCMenuLayout() {
            BackgroundColor = Color.Transparent;

            _menuBackground = new Image {
                Source = "menubg",
                Aspect = Aspect.AspectFill
            };
            // Children are added back to front: each later child draws over the earlier ones, so
            // the background, circle and clouds sit lowest and the item buttons end up on top.
            Children.Add(_menuBackground);

            _menuPurpleCircle = new Image {
                Source = "menupurplecircle",
                Aspect = Aspect.AspectFill
            };
            Children.Add(_menuPurpleCircle);
            
            _menuClouds = new Image {
                Source = "menuclouds",
                Aspect = Aspect.AspectFill,
                Opacity = 1.0
            };
            Children.Add(_menuClouds);

            _statsButton = new DFCImageButton {
                Padding = CynenoDesignMenu.StatsButtonPadding.Value,
                Source = "menustatsbutton",
                Opacity = 0.65
            };
            Children.Add(_statsButton);
            // InputTransparent lets taps on the icon fall through to _statsButton underneath it.
            _statsIcon = new Image {
                Source = "menustatsicon",
                Aspect = Aspect.AspectFit,
                InputTransparent = true
            };
            Children.Add(_statsIcon);
            
            _menuProfile = new Image {
                Source = "menuprofile",
                Aspect = Aspect.AspectFill,
                Opacity = 1.0
            };
            Children.Add(_menuProfile);

            // Set together with the matching Source, so a first SetProfilePhoto call with no
            // picture URL finds the path unchanged and leaves the image alone.
            _profileImageUri = "defaultprofileimage";
            _profileImage = new Image {
                Source = "defaultprofileimage",
                Aspect = Aspect.AspectFill,
                Opacity = 1.0,
                InputTransparent = false
            };
            // The image is wrapped in DFFrame with the profile radius, but the tap recognizer is
            // attached to the inner image, which is why it is not input-transparent.
            _profileImageFrame = new DFFrame(_profileImage, CynenoDesignMenu.ProfileImageRadius.Value);
            Children.Add(_profileImageFrame);

            // A corner radius of half the width turns the box into a circle when TodayButtonShadow
            // is square. Both rings use the same rectangle and differ only by Scale.
            _todayButtonShadow1 = new BoxView {
                CornerRadius = CynenoDesignMenu.TodayButtonShadow.Width * 0.5,
                Color = DFTheme.ColorMenuTodayCirclePurple
            };
            Children.Add(_todayButtonShadow1);

            _todayButtonShadow2 = new BoxView {
                CornerRadius = CynenoDesignMenu.TodayButtonShadow.Width * 0.5,
                Color = DFTheme.ColorMenuTodayCirclePurple,
                Scale = 0.77
            };
            Children.Add(_todayButtonShadow2);

            // The gradient is rotated 45 degrees and then clipped by _todayButtonFrame, so only
            // the part inside the rounded frame shows.
            _todayButton = new Image {
                Source = "menutodaygradient",
                Aspect = Aspect.AspectFill,
                Opacity = 1.0,
                Rotation = 45.0
            };

            // IsClippedToBounds plus a radius of half the width trims the rotated gradient to a
            // circle. The frame, not the image, receives the today tap.
            _todayButtonFrame = new Frame {
                Padding = 0,
                IsClippedToBounds = true,
                HasShadow = false,
                CornerRadius = (float)(CynenoDesignMenu.TodayButtonFrame.Width * 0.5),
                Content = _todayButton
            };
            Children.Add(_todayButtonFrame);
            
            // Status glyph over the today button. DFAUpdate swaps its Source by status, and
            // InputTransparent keeps taps reaching the frame underneath.
            _todayButtonStatus = new Image {
                Source = "menutodayrightarrow",
                Aspect = Aspect.AspectFill,
                InputTransparent = true,
                Opacity = 1.0
            };
            Children.Add(_todayButtonStatus);
            
            _quoteOpen = new Image {
                Source = "menuquoteopen",
                Aspect = Aspect.AspectFill,
                InputTransparent = true,
                Opacity = 0.7
            };
            Children.Add(_quoteOpen);
            
            _quoteClose = new Image {
                Source = "menuquoteclose",
                Aspect = Aspect.AspectFill,
                InputTransparent = true,
                Opacity = 0.7
            };
            Children.Add(_quoteClose);

            // STATS caption drawn over the stats button; it ignores input so the button beneath
            // still gets the click.
            _textStats = new DFCAutoSizeLabel(CynenoDesignMenu.TextStats.Width, CynenoDesignMenu.TextStats.Height, CynenoDesignMenu.TextStatsFontSize.Value, CynenoDesignMenu.TextStatsFontSize.Value * 0.3) {
                BackgroundColor = Color.Transparent,
                TextColor = DFTheme.ColorLightText,
                FontFamily = DFUtility.GetFontFamilyBold(),
                HorizontalTextAlignment = TextAlignment.Start,
                Text = "STATS",
                InputTransparent = true,
                CharacterSpacing = CynenoDesignMenu.StatsTextLetterSpacing
            };
            Children.Add(_textStats);

            // Placeholder text; SetRandomGreetingMessage overwrites it on every DFAUpdate.
            _textGreeting = new DFCAutoSizeLabel(CynenoDesignMenu.TextGreeting.Width, CynenoDesignMenu.TextGreeting.Height, CynenoDesignMenu.TextGreetingFontSize.Value, CynenoDesignMenu.TextGreetingFontSize.Value * 0.3) {
                BackgroundColor = Color.Transparent,
                TextColor = DFTheme.ColorLightText,
                FontFamily = DFUtility.GetFontFamily(),
                HorizontalTextAlignment = TextAlignment.Start,
                VerticalTextAlignment = TextAlignment.Start,
                Text = "Good Evening",
                InputTransparent = true
            };
            Children.Add(_textGreeting);

            // Left empty until a signed-in user exists, because SetRandomGreetingMessage fills it
            // only when DFMUser is not null.
            _textName = new DFCAutoSizeLabel(CynenoDesignMenu.TextName.Width, CynenoDesignMenu.TextName.Height, CynenoDesignMenu.TextNameFontSize.Value, CynenoDesignMenu.TextNameFontSize.Value * 0.3) {
                BackgroundColor = Color.Transparent,
                TextColor = DFTheme.ColorLightText,
                FontFamily = DFUtility.GetFontFamilyBold(),
                HorizontalTextAlignment = TextAlignment.Start,
                InputTransparent = true
            };
            Children.Add(_textName);

            // Holds the two-part reminder built in DFAUpdate: one line for the count and one for
            // the status.
            _textGoalReminder = new DFCAutoSizeLabel(CynenoDesignMenu.TextGoalReminder.Width, CynenoDesignMenu.TextGoalReminder.Height, CynenoDesignMenu.TextGoalReminderFontSize.Value, CynenoDesignMenu.TextGoalReminderFontSize.Value * 0.3, 2) {
                BackgroundColor = Color.Transparent,
                TextColor = DFTheme.ColorLightText,
                FontFamily = DFUtility.GetFontFamily(),
                HorizontalTextAlignment = TextAlignment.Start,
                InputTransparent = true,
                LineHeight = CynenoDesignMenu.TextGoalReminderLineHeight
            };
            Children.Add(_textGoalReminder);

            // The tooltip raises its own Tapped event and shares the wizard button's handler, so
            // tapping either one opens the same flow. It is added before the button, so the button
            // draws over it where the two overlap.
            _oneTapWizardTooltip = new DFCOneTapWizardTooltipLayout();
            _oneTapWizardTooltip.Tapped += OnTapOneTapWizardButton;
            Children.Add(_oneTapWizardTooltip);

            _oneTapWizardButton = new DFCOneTapWizardButtonLayout {
                Padding = CynenoDesignMenu.OneTapWizardButtonPadding.Value
            };
            Children.Add(_oneTapWizardButton);

            _textQuoteTitle = new CynenoLabel {
                BackgroundColor = Color.Transparent,
                TextColor = DFTheme.ColorQuoteTitle,
                FontFamily = DFUtility.GetFontFamilyBold(),
                FontSize = CynenoDesignMenu.TextQuoteTitleFontSize.Value,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center,
                Text = "Quote of the day",
                InputTransparent = true
            };
            Children.Add(_textQuoteTitle);

            // Filled by SetQuote, which turns newlines into spaces; text past three lines is cut
            // off at the tail.
            _textQuote = new CynenoLabel {
                BackgroundColor = Color.Transparent,
                TextColor = DFTheme.ColorQuote,
                FontFamily = DFUtility.GetRubikFontFamilyLight(),
                FontSize = CynenoDesignMenu.TextQuoteFontSize.Value,
                HorizontalTextAlignment = TextAlignment.Start,
                VerticalTextAlignment = TextAlignment.Center,
                Text = "",
                InputTransparent = true,
                MaxLines = 3,
                LineBreakMode = LineBreakMode.TailTruncation
            };
            Children.Add(_textQuote);

            _textQuoteAuthor = new CynenoLabel {
                BackgroundColor = Color.Transparent,
                TextColor = DFTheme.ColorQuoteAuthor,
                FontFamily = DFUtility.GetRubikFontFamilyLight(),
                FontSize = CynenoDesignMenu.TextQuoteAuthorFontSize.Value,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center,
                Text = "",
                InputTransparent = true
            };
            Children.Add(_textQuoteAuthor);

            // The three shadows are added before all three buttons, so each shadow draws under
            // every button.
            _habitButtonShadow = new Image {
                Source = "menushadow",
                Aspect = Aspect.AspectFill,
                InputTransparent = true
            };
            Children.Add(_habitButtonShadow);

            _taskButtonShadow = new Image {
                Source = "menushadow",
                Aspect = Aspect.AspectFill,
                InputTransparent = true
            };
            Children.Add(_taskButtonShadow);

            _dreamButtonShadow = new Image {
                Source = "menushadow",
                Aspect = Aspect.AspectFill,
                InputTransparent = true
            };
            Children.Add(_dreamButtonShadow);

            // Each button starts out showing 0 of 10 until DFAUpdate replaces Count and TotalCount
            // with stored values.
            _habitButton = new DFCMenuButtonLayout("menuhabitbuttonlarge", "menuhabiticon", Localization.LocalString.Habit_text, "0", "10");
            Children.Add(_habitButton);

            _taskButton = new DFCMenuButtonLayout("menutaskbuttonlarge", "menutaskicon", Localization.LocalString.Task_text, "0", "10");
            Children.Add(_taskButton);

            _dreamButton = new DFCMenuButtonLayout("menudreambuttonlarge", "menudreamicon", Localization.LocalString.Dream_text, "0", "10");
            Children.Add(_dreamButton);

            // Stats uses the button's own Clicked event; the other controls are plain views and
            // each needs a TapGestureRecognizer.
            _statsButton.Clicked += OnStatsClicked;
            
            var todayTapped = new TapGestureRecognizer();
            todayTapped.Tapped += OnTapTodayButton;
            // Attached to the clipping frame so the whole circle is tappable.
            _todayButtonFrame.GestureRecognizers.Add(todayTapped);

            var profileTapped = new TapGestureRecognizer();
            profileTapped.Tapped += OnProfileTap;
            _profileImage.GestureRecognizers.Add(profileTapped);

            var dreamTapped = new TapGestureRecognizer();
            dreamTapped.Tapped += OnTapDreamButton;
            _dreamButton.GestureRecognizers.Add(dreamTapped);
            
            var habitTapped = new TapGestureRecognizer();
            habitTapped.Tapped += OnTapHabitButton;
            _habitButton.GestureRecognizers.Add(habitTapped);
            
            var taskTapped = new TapGestureRecognizer();
            taskTapped.Tapped += OnTapTaskButton;
            _taskButton.GestureRecognizers.Add(taskTapped);

            var onTapOneTapWizardButton = new TapGestureRecognizer();
            onTapOneTapWizardButton.Tapped += OnTapOneTapWizardButton;
            _oneTapWizardButton.GestureRecognizers.Add(onTapOneTapWizardButton);
        }

        /// <summary>
        /// Runs a roughly nine-second pulse on the two today rings and then restores their resting
        /// look. With duration 3000 and each delay at 1500 ms, ring 1 starts at 0 ms, ring 2 at
        /// 1500, ring 1 again at 3000 and ring 2 again at 4500, each growing from 0.55 to 1.0 while
        /// fading out over 3000 ms. At 6000 ring 1 turns purple and grows without fading, and at
        /// 7500 ring 2 turns purple and grows to its resting 0.77 over 1500 ms, ending near 9000.
        /// </summary>
        private async Task TodayAnimStartAsync() {
            if (isTodayButtonAnimationBusy) {
                return;
            }

            isTodayButtonAnimationBusy = true;
            
            // reset values before animation
            _todayButtonShadow1.Color = DFTheme.ColorMenuTodayCircleYellow;
            _todayButtonShadow2.Color = DFTheme.ColorMenuTodayCircleYellow;
            _todayButtonShadow1.Scale = 0.00;
            _todayButtonShadow1.Opacity = 0.00;
            _todayButtonShadow2.Scale = 0.00;
            _todayButtonShadow2.Opacity = 0.00;
            uint duration = 3000;
            
            try {
                _todayButtonShadow1.Scale = 0.55;
                _todayButtonShadow1.Opacity = 1.00;
                // ScaleTo and FadeTo are not awaited, so they run together, and the Task.Delay
                // below paces the next ring independently of them.
                _todayButtonShadow1.ScaleTo(1.00, duration);
                _todayButtonShadow1.FadeTo(0.00, duration, Easing.CubicIn);
                await Task.Delay((int)(duration * 0.5));
                
                _todayButtonShadow2.Scale = 0.55;
                _todayButtonShadow2.Opacity = 1.00;
                _todayButtonShadow2.ScaleTo(1.00, duration);
                _todayButtonShadow2.FadeTo(0.00, duration, Easing.CubicIn);
                await Task.Delay((int)(duration * 0.5));
                
                // This restart comes exactly 3000 ms after ring 1's first start, when its previous
                // 3000 ms animations are just finishing.
                _todayButtonShadow1.Scale = 0.55;
                _todayButtonShadow1.Opacity = 1.00;
                _todayButtonShadow1.ScaleTo(1.00, duration);
                _todayButtonShadow1.FadeTo(0.00, duration, Easing.CubicIn);
                await Task.Delay((int)(duration * 0.5));
                
                _todayButtonShadow2.Scale = 0.55;
                _todayButtonShadow2.Opacity = 1.00;
                _todayButtonShadow2.ScaleTo(1.00, duration);
                _todayButtonShadow2.FadeTo(0.00, duration, Easing.CubicIn);
                await Task.Delay((int)(duration * 0.5));

                
                // animate for finish: color change
                _todayButtonShadow1.CancelAnimations();
                // The CancelAnimations just before stops any leftover fade on this ring. No FadeTo
                // follows, so the ring stays opaque at 1.0 while it turns purple and grows.
                _todayButtonShadow1.Scale = 0.55;
                _todayButtonShadow1.Opacity = 1.00;
                _todayButtonShadow1.Color = DFTheme.ColorMenuTodayCirclePurple;
                _todayButtonShadow1.ScaleTo(1.00, duration);
                await Task.Delay((int)(duration * 0.5));
                
                _todayButtonShadow2.CancelAnimations();
                _todayButtonShadow2.Scale = 0.55;
                _todayButtonShadow2.Opacity = 1.0;
                _todayButtonShadow2.Color = DFTheme.ColorMenuTodayCirclePurple;
                // This is the only awaited animation: the method continues once ring 2 reaches
                // 0.77, about 1500 ms later.
                await _todayButtonShadow2.ScaleTo(0.77, length:(uint)(duration * 0.5));
            } catch (Exception e) {
                // An exception is only logged. The reset below still runs, so the rings are not
                // left yellow or hidden.
                DFLog.W($"TodayAnimStartAsync Exception occured.\n{e}");
            }
            
            // reset values after animation
            _todayButtonShadow1.CancelAnimations();
            // Cancelling both again stops ring 1's final ScaleTo if it is still running, so the
            // resting values set below are not overwritten.
            _todayButtonShadow2.CancelAnimations();
            _todayButtonShadow1.Scale = 1.00;
            _todayButtonShadow1.Opacity = 1.00;
            _todayButtonShadow1.Color = DFTheme.ColorMenuTodayCirclePurple;
            _todayButtonShadow2.Scale = 0.77;
            _todayButtonShadow2.Opacity = 1.00;
            _todayButtonShadow2.Color = DFTheme.ColorMenuTodayCirclePurple;
            
            // Cleared last, on success and after a failure alike, so the next DFAUpdate can start
            // a new pulse.
            isTodayButtonAnimationBusy = false;
        }

        /// <summary>
        /// Shared by the wizard button's tap recognizer and the tooltip's Tapped event. The
        /// analytics event is sent on every tap, but navigation happens only under the Purple
        /// theme. Push comes before InitializeStatus, so the wizard's status is initialized after
        /// it has been pushed.
        /// </summary>
        void OnTapOneTapWizardButton(object sender, EventArgs e) {
            DFNFirebaseAnalyticsManager.Instance.SendEvent("df_click_menu_1tap");
            if (CynenoThemeSetting.Theme == CynenoThemeSetting.CynenoTheme.Purple) {
                CynenoPageManager.Instance.Push(DFCOneTapWizardLayout.Instance);
                DFCOneTapWizardLayout.Instance.InitializeStatus();
            }
        }

        /// <summary>
        /// Same pattern as the other tap handlers: log the click, then push the shared page only
        /// under the Purple theme. Under any other theme the tap only records the event.
        /// </summary>
        void OnTapDreamButton(object sender, EventArgs args) {
            DFNFirebaseAnalyticsManager.Instance.SendEvent("df_click_menu_dream");
            if (CynenoThemeSetting.Theme == CynenoThemeSetting.CynenoTheme.Purple) {
                CynenoPageManager.Instance.Push(DFCDreamLayout.Instance);
            }
        }

        void OnTapHabitButton(object sender, EventArgs args) {
            DFNFirebaseAnalyticsManager.Instance.SendEvent("df_click_menu_habit");
            if (CynenoThemeSetting.Theme == CynenoThemeSetting.CynenoTheme.Purple) {
                CynenoPageManager.Instance.Push(DFCHabitLayout.Instance);
            }
        }

        void OnStatsClicked(object sender, EventArgs args) {
            DFNFirebaseAnalyticsManager.Instance.SendEvent("df_click_menu_stats");
            if (CynenoThemeSetting.Theme == CynenoThemeSetting.CynenoTheme.Purple) {
                CynenoPageManager.Instance.Push(DFCStatsLayout.Instance);
            }
        }

        /// <summary>
        /// Sets DFConstants.DateTimeHabitProgress to today's date at midnight before pushing, so
        /// that shared value holds today rather than any date left in it earlier.
        /// </summary>
        void OnTapTodayButton(object sender, EventArgs args) {
            DFNFirebaseAnalyticsManager.Instance.SendEvent("df_click_menu_today");
            if (CynenoThemeSetting.Theme == CynenoThemeSetting.CynenoTheme.Purple) {
                DFConstants.DateTimeHabitProgress = DateTime.Today;
                CynenoPageManager.Instance.Push(DFCTodayLayout.Instance);
            }
        }
        
        void OnTapTaskButton(object sender, EventArgs args) {
            DFNFirebaseAnalyticsManager.Instance.SendEvent("df_click_menu_task");
            if (CynenoThemeSetting.Theme == CynenoThemeSetting.CynenoTheme.Purple) {
                CynenoPageManager.Instance.Push(DFCTaskLayout.Instance);
            }
        }
        
        /// <summary>
        /// The profile picture opens the user settings page, although its analytics event is named
        /// as a setting click.
        /// </summary>
        void OnProfileTap(object sender, EventArgs args) {
            DFNFirebaseAnalyticsManager.Instance.SendEvent("df_click_menu_setting");
            if (CynenoThemeSetting.Theme == CynenoThemeSetting.CynenoTheme.Purple) {
                CynenoPageManager.Instance.Push(DFCUserSettingLayout.Instance);
            }
        }

        /// <summary>
        /// Runs each time the menu is shown. It logs the view, starts ResetNotificationsAsync
        /// without waiting for it, lets the wizard button and tooltip refresh, and ends with
        /// DFAUpdate so the counts and texts reflect current data.
        /// </summary>
        public override void OnAppearing() {
            DFNFirebaseAnalyticsManager.Instance.SendEvent("df_view_menu");
            DFCNotificationManager.Instance.ResetNotificationsAsync();
            _oneTapWizardButton.OnAppearing();
            _oneTapWizardTooltip.OnAppearing();
            DFAUpdate();
        }

        /// <summary>
        /// Recomputes everything data-driven on the menu. The value from IsPerfectDayHabit picks
        /// the branch: 0 or -1 shows the done text and check mark, 1 lists pending goals, and -2
        /// shows the start text, and those last two also queue the ring pulse. Any other value
        /// leaves only the first reminder line and keeps the previous status image.
        /// </summary>
        public override void DFAUpdate() {
            // The keys are lowercase type names. Count gets the number of completed items and
            // TotalCount the number of all items of that type.
            _dreamButton.Count = DFAItemViewModelManager.Instance.GetCompletedViewModelListCount("dream");
            _habitButton.Count = DFAItemViewModelManager.Instance.GetCompletedViewModelListCount("habit");
            _taskButton.Count = DFAItemViewModelManager.Instance.GetCompletedViewModelListCount("task");

            _dreamButton.TotalCount = DFAItemViewModelManager.Instance.GetViewModelListCount("dream");
            _habitButton.TotalCount = DFAItemViewModelManager.Instance.GetViewModelListCount("habit");
            _taskButton.TotalCount = DFAItemViewModelManager.Instance.GetViewModelListCount("task");
            
            // The same moment is passed to every history query, so the count, status and checked
            // number all refer to one day.
            DateTime today = DateTime.Now;
            var habitsScheduled = DFAItemHistoryManager.Instance.NumHabitScheduled(today);
            // The first line always ends with a newline, so the status sentence appended below
            // starts on the second line of the two-line label.
            string todayReminderString = String.Format("You have {0} goals today.\n", habitsScheduled);
            
            var status = DFAItemHistoryManager.Instance.IsPerfectDayHabit(today);
            if (status == 0 || status == -1) {
                todayReminderString += "You are all done!";
                _todayButtonStatus.Source = "menutodaycheck";
            } else if (status == 1) {
                // Pending is scheduled minus checked. For example, 5 scheduled and 3 checked gives
                // 2 and the text You have 5 goals today. followed by 2 goals are pending.; exactly
                // 1 uses the singular wording.
                var checkedHabit = DFAItemHistoryManager.Instance.NumScheduledHabitChecked(today);
                var pendingHabit = habitsScheduled - checkedHabit;
                if(pendingHabit == 1) {
                    todayReminderString += "1 goal is pending.";
                } else {
                    todayReminderString += $"{pendingHabit} goals are pending.";
                }
                
                _todayButtonStatus.Source = "menutodaypending";
                // Queued on the main thread because it changes view properties. If a pulse is
                // already running, the busy flag makes this call return immediately.
                Device.BeginInvokeOnMainThread(async () => {
                    await TodayAnimStartAsync();
                });
            }
            else if (status == -2) {
                todayReminderString += "Get started.";
                _todayButtonStatus.Source = "menutodayrightarrow";
                Device.BeginInvokeOnMainThread(async () => {
                    await TodayAnimStartAsync();
                });
            }
            // Assigned once, after every branch has appended its part.
            _textGoalReminder.Text = todayReminderString;

            SetRandomGreetingMessage();
            // SetQuote is started without being awaited, so DFAUpdate returns before the quote
            // arrives and the quote labels change when the fetch completes.
            SetQuote();
            SetProfilePhoto();
        }

        /// <summary>
        /// Fetches a quote for the priority DFMAuthManager reports for today. A null quote or
        /// description leaves the quote label empty through the null-conditional chain, and a
        /// missing author falls back to the localized anonymous text; the author is then shown
        /// between "- " and " -".
        /// </summary>
        private async Task SetQuote() {
            var quote = await DFMDataQuoteManagerV2.Instance.GetQuote(DFMAuthManager.Instance.GetTodayQuotePriority());
            // Newlines become spaces so the quote wraps freely within the label's three-line
            // limit.
            var refinedQuote = quote?.Description?.Replace('\n', ' ');
            _textQuote.Text = refinedQuote;
            var author = quote?.Author ?? Localization.LocalString.Anonymous_text;
            _textQuoteAuthor.Text = "- " + author + " -";
        }

        /// <summary>
        /// Picks a greeting list by hour: 5 to 11 is morning, 12 to 17 afternoon, 18 to 21 evening,
        /// and 22 through 4 night, so for example 4 a.m. uses the night list. The greeting label
        /// gets the message plus a comma, and the name label gets the user's name plus that entry's
        /// postfix. An entry such as Shall we begin with ? therefore puts the question mark after
        /// the name.
        /// </summary>
        private void SetRandomGreetingMessage() {
            var hour = DateTime.Now.Hour;
            DFCMessageWithPostfixArgs greetingArgs;
            if (hour >= 5 && hour < 12) {
                greetingArgs = GetRandomMorningGreetingArgs();
            } else if (hour >= 12 && hour < 18) {
                greetingArgs = GetRandomAfternoonGreetingArgs();
            } else if (hour >= 18 && hour < 22) {
                greetingArgs = GetRandomEveningGreetingArgs();
            } else {
                greetingArgs = GetRandomNightGreetingArgs();
            }

            _textGreeting.Text = greetingArgs.Message + ",";
            // Without a signed-in user, the name label keeps whatever text it had before.
            if (DFMAuthManager.Instance.DFMUser != null) {
                _textName.Text = DFMAuthManager.Instance.DFMUser.Name + greetingArgs.Postfix;
            }
        }

        /// <summary>
        /// Builds a fresh array and a fresh Random on each call. Next(Length) returns an index from
        /// 0 to Length minus 1, so any of the seven entries can be chosen.
        /// </summary>
        private static DFCMessageWithPostfixArgs GetRandomMorningGreetingArgs() {
            var morningMessageArgs = new[] {
                new DFCMessageWithPostfixArgs { Message = "Good morning", Postfix = "!" },
                new DFCMessageWithPostfixArgs { Message = "Shall we begin", Postfix = "?" },
                new DFCMessageWithPostfixArgs { Message = "Have a good day", Postfix = "!" },
                new DFCMessageWithPostfixArgs { Message = "You can do it", Postfix = "!" },
                new DFCMessageWithPostfixArgs { Message = "Have a productive day", Postfix = "!" },
                new DFCMessageWithPostfixArgs { Message = "Power through today", Postfix = "!" },
                new DFCMessageWithPostfixArgs { Message = "Make the most of today", Postfix = "!" }
            };
            var random = new Random();
            return morningMessageArgs[random.Next(morningMessageArgs.Length)];
        }

        /// <summary>
        /// Four entries, chosen the same way as the morning list.
        /// </summary>
        private static DFCMessageWithPostfixArgs GetRandomAfternoonGreetingArgs() {
            var afternoonMessageArgs = new[] {
                new DFCMessageWithPostfixArgs { Message = "Good afternoon", Postfix = "!" },
                new DFCMessageWithPostfixArgs { Message = "How's it going", Postfix = "?" },
                new DFCMessageWithPostfixArgs { Message = "You can do it", Postfix = "!" },
                new DFCMessageWithPostfixArgs { Message = "You're doing great", Postfix = "!" }
            };
            var random = new Random();
            return afternoonMessageArgs[random.Next(afternoonMessageArgs.Length)];
        }

        /// <summary>
        /// Four entries, chosen the same way as the morning list.
        /// </summary>
        private static DFCMessageWithPostfixArgs GetRandomEveningGreetingArgs() {
            var eveningMessageArgs = new[] {
                new DFCMessageWithPostfixArgs { Message = "Good evening", Postfix = "!" },
                new DFCMessageWithPostfixArgs { Message = "How was your day", Postfix = "?" },
                new DFCMessageWithPostfixArgs { Message = "How's it going", Postfix = "?" },
                new DFCMessageWithPostfixArgs { Message = "Finish the day strong", Postfix = "!" }
            };
            var random = new Random();
            return eveningMessageArgs[random.Next(eveningMessageArgs.Length)];
        }

        /// <summary>
        /// Three of the five night entries have an empty postfix, so the name is shown with no
        /// trailing mark.
        /// </summary>
        private static DFCMessageWithPostfixArgs GetRandomNightGreetingArgs() {
            var nightMessageArgs = new[] {
                new DFCMessageWithPostfixArgs { Message = "How's it going", Postfix = "?" },
                new DFCMessageWithPostfixArgs { Message = "Take it easy", Postfix = "" },
                new DFCMessageWithPostfixArgs { Message = "Welcome", Postfix = "" },
                new DFCMessageWithPostfixArgs { Message = "You've got this", Postfix = "!" },
                new DFCMessageWithPostfixArgs { Message = "Glad to see you back", Postfix = "" }
            };
            var random = new Random();
            return nightMessageArgs[random.Next(nightMessageArgs.Length)];
        }

        /// <summary>
        /// Pairs a greeting with the punctuation that is appended after the user's name rather than
        /// after the greeting.
        /// </summary>
        public class DFCMessageWithPostfixArgs {
            public string Message { get; set; }
            public string Postfix { get; set; }
        }

        /// <summary>
        /// Uses the signed-in user's PictureURL, or the bundled default name when there is no user
        /// or the URL is null, empty or whitespace. The cached _profileImageUri keeps Source
        /// untouched when the path is unchanged, so repeated DFAUpdate calls do not reassign the
        /// same picture.
        /// </summary>
        public void SetProfilePhoto() {
            string imagePath = DFMAuthManager.Instance.DFMUser?.PictureURL;
            if (string.IsNullOrWhiteSpace(imagePath)) {
                imagePath = "defaultprofileimage";
            }

            if (_profileImageUri != imagePath) {
                _profileImage.Source = imagePath;
                _profileImageUri = imagePath;
            }
        }

        /// <summary>
        /// Only the background uses the full width and height. Every other child gets its fixed
        /// rectangle from CynenoDesignMenu through RectangleInLayout with the origin x and y; width
        /// and height are not passed on to those children.
        /// </summary>
        protected override void LayoutChildren(double x, double y, double width, double height) {
            _menuBackground.Layout(new Rectangle(x, y, width, height));
            
            var purpleCircleRect = CynenoDesignMenu.PurpleCircle.RectangleInLayout(x, y);
            _menuPurpleCircle.Layout(purpleCircleRect);
            
            _menuClouds.Layout(CynenoDesignMenu.Clouds.RectangleInLayout(x, y));

            _statsButton.Layout(CynenoDesignMenu.StatsButton.RectangleInLayout(x, y));
            _statsIcon.Layout(CynenoDesignMenu.StatsIcon.RectangleInLayout(x, y));
            
            _menuProfile.Layout(CynenoDesignMenu.Profile.RectangleInLayout(x, y));
            var profileImageRect = CynenoDesignMenu.ProfileImage.RectangleInLayout(x, y);
            _profileImageFrame.Layout(profileImageRect);
            
            _oneTapWizardButton.Layout(CynenoDesignMenu.OneTapWizardButton.RectangleInLayout(x, y));
            _oneTapWizardTooltip.Layout(CynenoDesignMenu.OneTapWizardTooltip.RectangleInLayout(x, y));
            
            // Both rings share one rectangle, and only their Scale, set in the constructor and in
            // TodayAnimStartAsync, makes them differ.
            _todayButtonShadow1.Layout(CynenoDesignMenu.TodayButtonShadow.RectangleInLayout(x, y));
            _todayButtonShadow2.Layout(CynenoDesignMenu.TodayButtonShadow.RectangleInLayout(x, y));
            _todayButtonFrame.Layout(CynenoDesignMenu.TodayButtonFrame.RectangleInLayout(x, y));
            _todayButtonStatus.Layout(CynenoDesignMenu.TodayButtonStatus.RectangleInLayout(x, y));
            
            _quoteOpen.Layout(CynenoDesignMenu.QuoteOpen.RectangleInLayout(x, y));
            _quoteClose.Layout(CynenoDesignMenu.QuoteClose.RectangleInLayout(x, y));

            _textStats.Layout(CynenoDesignMenu.TextStats.RectangleInLayout(x, y));
            _textGreeting.Layout(CynenoDesignMenu.TextGreeting.RectangleInLayout(x, y));
            _textName.Layout(CynenoDesignMenu.TextName.RectangleInLayout(x, y));
            _textGoalReminder.Layout(CynenoDesignMenu.TextGoalReminder.RectangleInLayout(x, y));
            _textQuoteTitle.Layout(CynenoDesignMenu.TextQuoteTitle.RectangleInLayout(x, y));
            _textQuote.Layout(CynenoDesignMenu.TextQuote.RectangleInLayout(x, y));
            _textQuoteAuthor.Layout(CynenoDesignMenu.TextQuoteAuthor.RectangleInLayout(x, y));

            // The order of these Layout calls does not change stacking; drawing order comes from
            // the order the children were added in the constructor.
            _habitButtonShadow.Layout(CynenoDesignMenu.HabitButtonShadow.RectangleInLayout(x, y));
            _habitButton.Layout(CynenoDesignMenu.HabitButton.RectangleInLayout(x, y));
            _taskButtonShadow.Layout(CynenoDesignMenu.TaskButtonShadow.RectangleInLayout(x, y));
            _taskButton.Layout(CynenoDesignMenu.TaskButton.RectangleInLayout(x, y));
            _dreamButtonShadow.Layout(CynenoDesignMenu.DreamButtonShadow.RectangleInLayout(x, y));
            _dreamButton.Layout(CynenoDesignMenu.DreamButton.RectangleInLayout(x, y));
        }
    }
}
