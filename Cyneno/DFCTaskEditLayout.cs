/*
 * A single shared screen for viewing and editing one task, with a back button, a description
 * header, a scrolling column of due, related-dream, category and note boxes, and a bottom action
 * bar. The task arrives as a DFAItemViewModel in BindingContext, and every handler reads it again
 * and returns early when it is absent, so nothing happens until a view model is assigned.
 * Action-bar events mark the task done or undone, share a text summary, or ask for delete
 * confirmation. A confirmed delete flags the view model and pops the page. LayoutChildren measures
 * the description first, because its height decides where the scroll area starts.
 */
using Cyneno.Modules.Auth;
using Cyneno.Modules.Utility;
using Cyneno.ThemePurple;
using System;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Cyneno
{
    public class DFCTaskEditLayout : DFALayout
    {
        static DFCTaskEditLayout _instance;
        /// <summary>
        /// The one shared instance, built on first access. The constructor is private, so every
        /// visit to a task reuses the same child views and only BindingContext changes.
        /// </summary>
        public static DFCTaskEditLayout Instance => _instance ?? (_instance = new DFCTaskEditLayout());
        readonly DFCImageButton _backButton;
        readonly DFCItemDetailDescriptionLayout _descriptionLayout;
        /// <summary>
        /// Wraps the stack of detail boxes so they can be taller than the space left between the
        /// header and the action bar.
        /// </summary>
        readonly DFCScrollView _contentScrollLayout;
        readonly DFCStackLayout _contentStackLayout;
        readonly DFCItemDetailDueLayout _dueLayout;
        readonly DFCItemDetailRelatedDreamLayout _relatedDreamLayout;
        readonly DFCItemDetailCategoryLayout _categoryLayout;
        readonly DFCItemDetailNoteLayout _noteLayout;
        readonly DFCItemDetailActionLayout _actionLayout;

        private DFCTaskEditLayout()
        {
            BackgroundColor = Color.White;
            _backButton = new DFCImageButton()
            {
                Padding = new Thickness(
                    CynenoDesignItemDetail.BackButtonPaddingLeft.Value,
                    CynenoDesignItemDetail.BackButtonPaddingTop.Value,
                    CynenoDesignItemDetail.BackButtonPaddingRight.Value,
                    CynenoDesignItemDetail.BackButtonPaddingBottom.Value),
                Source = "commonbackbuttongray"
            };
            // Children are added in drawing order: back button, description, scroll area, then
            // action bar, which is drawn last and on top.
            Children.Add(_backButton);
            _backButton.Clicked += OnBackClicked;

            _descriptionLayout = new DFCItemDetailDescriptionLayout()
            {
                BackgroundColor = Color.Transparent,
                TextColor = DFTheme.ColorDetailDark,
                VerticalOptions = LayoutOptions.StartAndExpand,
                FontFamily = DFUtility.GetRubikFontFamily(),
                FontSize = CynenoDesignItemDetail.DetailCommonEditTitleFontSize.Value,
                MaxLines = 4,
                LineHeight = CynenoDesignItemDetail.DetailCommonEditTitleTextLineHeight
            };
            Children.Add(_descriptionLayout);

            _dueLayout = new DFCItemDetailDueLayout()
            {
                WidthRequest = CynenoDesignItemDetail.DetailCommonBoxWidth.Value,
                HeightRequest = CynenoDesignItemDetail.DetailCommonBoxHeight.Value
            };

            _relatedDreamLayout = new DFCItemDetailRelatedDreamLayout()
            {
                WidthRequest = CynenoDesignItemDetail.DetailCommonBoxWidth.Value,
                HeightRequest = CynenoDesignItemDetail.DetailCommonBoxHeight.Value
            };

            _categoryLayout = new DFCItemDetailCategoryLayout()
            {
                WidthRequest = CynenoDesignItemDetail.DetailCommonBoxWidth.Value,
                HeightRequest = CynenoDesignItemDetail.DetailCommonBoxHeight.Value
            };

            // Only the width is fixed here. Unlike the three boxes above it, the note box gets its
            // height from its content.
            _noteLayout = new DFCItemDetailNoteLayout()
            {
                WidthRequest = CynenoDesignItemDetail.DetailCommonBoxWidth.Value,
            };

            _contentScrollLayout = new DFCScrollView()
            {
                IsOverScrollEnabledOnAndroid = false,
            };

            _contentStackLayout = new DFCStackLayout();
            // The order of these adds sets the vertical order of the boxes: due, related dream,
            // category, note.
            _contentStackLayout.Children.Add(_dueLayout);
            _contentStackLayout.Children.Add(_relatedDreamLayout);
            _contentStackLayout.Children.Add(_categoryLayout);
            _contentStackLayout.Children.Add(_noteLayout);

            _contentScrollLayout.Content = _contentStackLayout;
            Children.Add(_contentScrollLayout);

            _actionLayout = new DFCItemDetailActionLayout();
            _actionLayout.Completed += OnCompleted;
            _actionLayout.Deleted += OnDelete;
            _actionLayout.Shared += OnShared;

            Children.Add(_actionLayout);
        }

        /// <summary>
        /// Builds a plain-text summary with title, due date, related dream, category and note, plus
        /// a separate subject line, and hands both to the platform share helper.
        /// </summary>
        async void OnShared(object sender, EventArgs e)
        {
            var itemViewModel = BindingContext as DFAItemViewModel;
            if (itemViewModel == null)
                return;

            DFNFirebaseAnalyticsManager.Instance
                .SendEvent("df_click_task_sharedetail", "title", itemViewModel.Description);

            // The star is appended only when Favorite is exactly 1.
            string body = "Task: " + itemViewModel.Description + (itemViewModel.Favorite == 1 ? " ★" : "");
            body += "\n\n• Due date: ";
            if (!string.IsNullOrWhiteSpace(itemViewModel.Due))
            {
                try
                {
                    // Parsing follows the current culture's rules. Text that cannot be parsed is
                    // logged and leaves the due line blank, so sharing still goes ahead. The
                    // format gives an abbreviated month name, a two-digit day and a four-digit
                    // year.
                    var date = DateTime.Parse(itemViewModel.Due);
                    body += string.Format("{0:MMM dd, yyyy}", date);
                }
                catch (Exception exception)
                {
                    DFLog.W(string.Format("Exception occured in DFCTaskEditLayout.OnShared\n{0}", exception));
                }
            }
            body += "\n• Related dream: ";
            if (!string.IsNullOrWhiteSpace(itemViewModel.Iditem))
            {
                // The dream's name appears only when Iditem is non-blank and the lookup returns a
                // dream whose Deleted flag is 0. In every other case the line stays empty.
                DFAItemViewModel dream = DFAItemViewModelManager.Instance.GetViewModelById("dream", itemViewModel.Iditem);
                if (dream != null && dream.Deleted == 0)
                {
                    body += dream.Description ?? "";
                }
            }
            // C# string concatenation turns a null category or note into empty text, so missing
            // values do not throw here.
            body += "\n• Category: " + itemViewModel.AbsoluteCategory;
            body += "\n\n▌Note\n" + itemViewModel.Note;
            body += "\n\nSent with Cyneno. Available free for your Android phone - https://app.example/get";
            string subject = "Cyneno - Task: " + itemViewModel.Description;
            // The second argument is passed empty, so body and subject carry the whole summary.
            await Modules.Utility.DFMUtilityShare.ShareTextAndUriAndSubject(body, "", subject);
        }

        /// <summary>
        /// The two flags are always written together: e.Result true sets Checked and Accomplished
        /// to 1, and false sets both to 0. An analytics event records which way the task went.
        /// </summary>
        void OnCompleted(object sender, DFCBooleanEventArgs e)
        {
            var itemViewModel = BindingContext as DFAItemViewModel;
            if (itemViewModel == null)
                return;
            if (e.Result)
            {
                DFNFirebaseAnalyticsManager.Instance
                    .SendEvent("df_click_task_done", "title", itemViewModel.Description);
                itemViewModel.Checked = 1;
                itemViewModel.Accomplished = 1;
            }
            else
            {
                DFNFirebaseAnalyticsManager.Instance
                   .SendEvent("df_click_task_canceldone", "title", itemViewModel.Description);
                itemViewModel.Checked = 0;
                itemViewModel.Accomplished = 0;
            }
        }
        public void OnBackClicked(object sender, EventArgs e)
        {
            CynenoPageManager.Instance.Pop(this);
        }

        /// <summary>
        /// Shows a confirmation popup that quotes the truncated description before the localized
        /// delete message. The answer comes back through OnDeleteConfirmed.
        /// </summary>
        void OnDelete(object sender, EventArgs e)
        {
            var itemViewModel = BindingContext as DFAItemViewModel;
            if (itemViewModel == null)
                return;

            string description = DFCStringService.TruncateString(itemViewModel.Description);
            CynenoPopupLayout.Instance.DisplayAlert("", "\"" + description + "\" " + Cyneno.Localization.LocalString.delete_message,
                Cyneno.Localization.LocalString.delete_confirm_text,
                PurpleCommonString.Cancel_text,
                OnDeleteConfirmed);
        }

        public void OnDeleteConfirmed(object sender, EventArgs e)
        {
            // The popup reports its answer through the sender. Any other sender type is ignored.
            if (!(sender is CynenoPopupCallbackObject callback))
                return;
            var itemViewModel = BindingContext as DFAItemViewModel;
            if (itemViewModel == null)
                return;
            // Only a confirmed answer sets Deleted to 1 and leaves the screen. A cancel leaves the
            // task and the page as they are.
            if (callback.Result)
            {
                itemViewModel.Deleted = 1;
                CynenoPageManager.Instance.Pop(this);
            }
        }

        public override void OnAppearing()
        {
            var itemViewModel = BindingContext as DFAItemViewModel;
            if (itemViewModel == null)
                return;

            DFNFirebaseAnalyticsManager.Instance
                .SendEvent("df_view_task_detail", "title", itemViewModel.Description);

            // The shared instance keeps its scroll offset from the last task shown, so the view
            // jumps back to the top without animation.
            _contentScrollLayout.ScrollToAsync(0, 0, false);
        }

        /// <summary>
        /// The header is measured against its design width so the scroll area can start right under
        /// it. For example, with a title Y of 100, a measured height of 80 and a top margin of 20,
        /// scrollTop is 200. With a height of 1000 and an action bar of 120, the scroll area is
        /// 1000 - 200 - 120 = 680 tall.
        /// </summary>
        protected override void LayoutChildren(double x, double y, double width, double height)
        {
            SizeRequest titleSize = _descriptionLayout.Measure(CynenoDesignItemDetail.DetailCommonEditTitle.Width, height);
            _descriptionLayout.Layout(new Rectangle(new Point(x + CynenoDesignItemDetail.DetailCommonEditTitle.X, y + CynenoDesignItemDetail.DetailCommonEditTitle.Y), titleSize.Request));
            _backButton.Layout(CynenoDesignItemDetail.BackButton.RectangleInLayout(x, y));
            double scrollTop = CynenoDesignItemDetail.DetailCommonEditTitle.Y + titleSize.Request.Height + CynenoDesignItemDetail.DreamSubItemMarginScrollVerticalTop.Value;
            // scrollTop is measured from the layout's own top, so y is added here but not when
            // computing the height.
            _contentScrollLayout.Layout(new Rectangle(x, y + scrollTop, width, height - scrollTop - CynenoDesignItemDetail.BottomAction.Height));
            _actionLayout.Layout(CynenoDesignItemDetail.BottomAction.RectangleInLayoutFromBottom(x, y, width, height));
            base.LayoutChildren(x, y, width, height);
        }
    }
}
