/*
 * Shows and edits the detail of one dream held as a DFAItemViewModel in BindingContext. The screen
 * has a back button, a description of up to four lines, a scrolling stack of category, due,
 * related milestone, habit and task sections and a note, a bottom action bar and a corner badge.
 * One shared instance is built once and rebound for each dream, so OnBindingContextChanged resets
 * per-dream state. The action bar's Completed, Deleted and Shared events drive three flows:
 * marking the dream accomplished with a popup, deleting after confirmation (optionally with linked
 * items), and building a plain-text summary for the share sheet.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Cyneno.Localization;
using Cyneno.Modules.Utility;
using Xamarin.Forms;

namespace Cyneno
{
    public class DFCDreamEditLayout : DFALayout, IPressBackButton
    {
        private readonly DFCImageButton _backButton;
        private readonly DFCItemDetailDescriptionLayout _descriptionLayout;
        private readonly DFCDreamDetailDueLayout _dueLayout;
        private readonly DFCDreamDetailCategoryLayout _categoryLayout;
        private readonly DFCDreamDetailRelatedMilestoneLayout _milestoneLayout;
        private readonly DFCDreamDetailRelatedHabitLayout _habitLayout;
        private readonly DFCDreamDetailRelatedTaskLayout _taskLayout;
        private readonly DFCDreamDetailNoteLayout _noteLayout;
        private readonly DFCScrollView _contentScrollLayout;
        private readonly DFCStackLayout _contentStackLayout;
        private readonly DFCItemDetailActionLayout _actionLayout;

        private readonly Image _wizardCornerImage;
        /// <summary>
        /// Created only on the first completion and null until then, which is why the back press
        /// and LayoutChildren reach it through null-conditional access.
        /// </summary>
        private DFCDreamAccomplishedPopup _dreamAccomplishedLayout;

        /// <summary>
        /// Because the single instance is reused across dreams, this clears state left by the
        /// previous one. The badge is shown only when Origin is exactly "wizard", the related
        /// sections are collapsed, and the scroll jumps to the top without animation. A context
        /// that is not a DFAItemViewModel, including null, returns early and leaves the previous
        /// state in place.
        /// </summary>
        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            var viewModel = BindingContext as DFAItemViewModel;
            if (viewModel == null)
            {
                return;
            }
            _wizardCornerImage.IsVisible = viewModel.Origin == "wizard";
            CollapseRelatedItems();
            // The returned task is not awaited, so the reset runs without blocking the binding
            // change.
            _contentScrollLayout.ScrollToAsync(0, 0, false);
        }

        private void CollapseRelatedItems()
        {
            _milestoneLayout.Collapse();
            _habitLayout.Collapse();
            _taskLayout.Collapse();
        }

        private static DFCDreamEditLayout _instance;
        /// <summary>
        /// Lazily creates the one shared instance; the constructor is private, so every caller gets
        /// the same layout and children.
        /// </summary>
        public static DFCDreamEditLayout Instance => _instance ?? (_instance = new DFCDreamEditLayout());
        private DFCDreamEditLayout()
        {
            BackgroundColor = DFTheme.ColorDreamDetailBackground;
            _backButton = new DFCImageButton
            {
                Padding = new Thickness(CynenoDesignItemDetail.BackButtonPaddingLeft.Value,
                    CynenoDesignItemDetail.BackButtonPaddingTop.Value,
                    CynenoDesignItemDetail.BackButtonPaddingRight.Value,
                    CynenoDesignItemDetail.BackButtonPaddingBottom.Value),
                Source = "commonbackbuttongray"
            };
            Children.Add(_backButton);
            // Routes through the explicit interface method, so a tap behaves exactly like a
            // hardware back press, including closing the accomplished popup first.
            _backButton.Clicked += (s, args) => ((IPressBackButton)this).PressBackButton();

            _descriptionLayout = new DFCItemDetailDescriptionLayout
            {
                BackgroundColor = Color.Transparent,
                TextColor = DFTheme.ColorDetailDark,
                VerticalOptions = LayoutOptions.StartAndExpand,
                FontFamily = DFUtility.GetRubikFontFamily(),
                FontSize = CynenoDesignItemDetail.DetailCommonEditTitleFontSize.Value,
                MaxLines = 4,
                LineHeight = CynenoDesignItemDetail.DetailCommonEditTitleTextLineHeight,
            };
            Children.Add(_descriptionLayout);

            _categoryLayout = new DFCDreamDetailCategoryLayout()
            {
                Margin = new Thickness(CynenoDesignItemDetail.DreamSubItemMarginHorizontal.Value, 0, CynenoDesignItemDetail.DreamSubItemMarginHorizontal.Value, CynenoDesignItemDetail.DreamSubItemMarginVerticalLarge.Value),
            };
            _dueLayout = new DFCDreamDetailDueLayout
            {
                Margin = new Thickness(CynenoDesignItemDetail.DreamSubItemMarginHorizontal.Value, CynenoDesignItemDetail.DreamSubItemMarginVerticalSmall.Value),
            };
            _milestoneLayout = new DFCDreamDetailRelatedMilestoneLayout
            {
                Margin = new Thickness(CynenoDesignItemDetail.DreamSubItemMarginHorizontal.Value, CynenoDesignItemDetail.DreamSubItemMarginVerticalLarge.Value),
            };
            _habitLayout = new DFCDreamDetailRelatedHabitLayout
            {
                Margin = new Thickness(CynenoDesignItemDetail.DreamSubItemMarginHorizontal.Value, CynenoDesignItemDetail.DreamSubItemMarginVerticalLarge.Value),
            };
            _taskLayout = new DFCDreamDetailRelatedTaskLayout
            {
                Margin = new Thickness(CynenoDesignItemDetail.DreamSubItemMarginHorizontal.Value, CynenoDesignItemDetail.DreamSubItemMarginVerticalLarge.Value),
            };
            // The bottom margin is the large vertical margin plus half the bottom action bar's
            // height, giving the note extra space at the end of the scroll content.
            _noteLayout = new DFCDreamDetailNoteLayout
            {
                Margin = new Thickness(CynenoDesignItemDetail.DreamSubItemMarginHorizontal.Value, CynenoDesignItemDetail.DreamSubItemMarginVerticalLarge.Value, CynenoDesignItemDetail.DreamSubItemMarginHorizontal.Value, CynenoDesignItemDetail.DreamSubItemMarginVerticalLarge.Value + (CynenoDesignItemDetail.BottomAction.Height * 0.5)),
            };

            _contentScrollLayout = new DFCScrollView
            {
                IsOverScrollEnabledOnAndroid = false
            };
            // Children are stacked in the order they are added, which sets the on-screen order
            // from category down to note.
            _contentStackLayout = new DFCStackLayout();
            _contentStackLayout.Children.Add(_categoryLayout);
            _contentStackLayout.Children.Add(_dueLayout);
            _contentStackLayout.Children.Add(_milestoneLayout);
            _contentStackLayout.Children.Add(_habitLayout);
            _contentStackLayout.Children.Add(_taskLayout);
            _contentStackLayout.Children.Add(_noteLayout);
            _contentScrollLayout.Content = _contentStackLayout;


            Children.Add(_contentScrollLayout);

            _actionLayout = new DFCItemDetailActionLayout();
            _actionLayout.Completed += OnCompleted;
            _actionLayout.Deleted += OnDelete;
            _actionLayout.Shared += OnShared;
            Children.Add(_actionLayout);

            // Added as the last child at construction time, so it is drawn above the earlier
            // children; its visibility is set per dream in OnBindingContextChanged.
            _wizardCornerImage = new Image
            {
                Source = "iconwizardcorner",
                Aspect = Aspect.Fill,
                IsVisible = false,
            };

            Children.Add(_wizardCornerImage);

        }
        
        /// <summary>
        /// Builds a plain-text summary of the dream and its linked items and hands it to the share
        /// sheet. The title gets " ★" when Favorite is 1. The due date uses the "MMM dd, yyyy"
        /// pattern. Each linked item becomes one line starting with "✔" when Accomplished is 1,
        /// otherwise "❏". For example, an accomplished favourite task described "Run" with no due
        /// date yields "✔ Run ★".
        /// </summary>
        private async void OnShared(object sender, EventArgs e)
        {
            var viewModel = BindingContext as DFAItemViewModel;
            if (viewModel == null)
            {
                return;
            }
            DFNFirebaseAnalyticsManager.Instance.SendEvent("df_click_dream_sharedetail", "title", viewModel.Description);
            var sb = new System.Text.StringBuilder();
            sb.Append("Dream: " + viewModel.Description + ((viewModel.Favorite == 1) ? " ★" : "") + "\n\n• Category: " +
                viewModel.AbsoluteCategory +
                "\n• Due date: ");
            // A blank Due leaves the "Due date:" label with nothing after it; an unparseable Due
            // is logged and treated the same way.
            if (!String.IsNullOrWhiteSpace(viewModel.Due))
            {
                try
                {
                    DateTime due = DateTime.Parse(viewModel.Due);
                    sb.Append(String.Format("{0:MMM dd, yyyy}", due));
                }
                catch (Exception ex)
                {
                    DFLog.W(string.Format("Exception occured in DFCDreamEditLayout.OnTapShare\n{0}", ex));
                }
            }

            sb.Append("\n\n▌Milestone\n");
            // Related items are fetched by type and the dream's Id. Milestones are written in the
            // order returned, while habits and tasks are written reversed.
            var milestoneList = DFAItemViewModelManager.Instance.GetViewModelList("milestone", viewModel.Id);
            foreach (var item in milestoneList)
                sb.Append(((item.Accomplished == 1) ? "✔" : "❏") + " " +
                          item.Description + ((item.Favorite == 1) ? " ★" : "") + "\n");

            sb.Append("\n▌Habit\n");
            var habitList =
                DFAItemViewModelManager.Instance.GetViewModelList("habit", viewModel.Id);
            foreach (var item in habitList.Reverse())
                sb.Append(((item.Accomplished == 1) ? "✔" : "❏") + " " +
                          item.Description + ((item.Favorite == 1) ? " ★" : "") + "\n");
                
            sb.Append("\n▌Task\n");
            var taskList =
                DFAItemViewModelManager.Instance.GetViewModelList("task", viewModel.Id);
            foreach (var item in taskList.Reverse())
            {
                sb.Append(((item.Accomplished == 1) ? "✔" : "❏") + " " +
                          item.Description);
                if (!String.IsNullOrWhiteSpace(item.Due))
                {
                    try
                    {
                        DateTime due = DateTime.Parse(item.Due);
                        // Task dates use a different pattern from the dream's, with a period after
                        // the month abbreviation, wrapped as " (Due …)" before any star.
                        sb.Append(String.Format(" (Due {0:MMM. dd, yyyy})", due));
                    }
                    catch (Exception ex)
                    {
                        DFLog.W(string.Format("Exception occured in DFCDreamEditLayout.OnShared\n{0}", ex));
                    }
                }

                sb.Append(((item.Favorite == 1) ? " ★" : "") + "\n");
            }

            // The note is concatenated as-is, so a null note contributes nothing and the footer
            // still follows.
            sb.Append("\n▌Note\n" + viewModel.Note +
                      "\n\nSent with Cyneno. Available free for your Android phone - https://goals.example/android");

            string subject= "Cyneno - Dream: " + viewModel.Description;

            await DFMUtilityShare.ShareTextAndUriAndSubject(sb.ToString(), "", subject);
           

        }

        /// <summary>
        /// A true result marks the dream accomplished, sends two analytics events and shows the
        /// popup, creating and adding it on first use. A false result reverts Accomplished to 0 and
        /// sends the cancel event. Nothing happens without a bound view model.
        /// </summary>
        private void OnCompleted(object sender, DFCBooleanEventArgs e)
        {
            var viewModel = BindingContext as DFAItemViewModel;
            if (viewModel == null)
            {
                return;
            }
            if (e.Result)
            {
                DFNFirebaseAnalyticsManager.Instance.SendEvent("df_click_dream_done", "title", viewModel.Description);
                DFNFirebaseAnalyticsManager.Instance.SendEvent("df_view_dream_achieved", "title", viewModel.Description);
                viewModel.Accomplished = 1;
                if (_dreamAccomplishedLayout == null)
                {
                    _dreamAccomplishedLayout = new DFCDreamAccomplishedPopup();
                    // Added after all other children, so it overlays them; LayoutChildren sizes it
                    // to the full bounds.
                    Children.Add(_dreamAccomplishedLayout);
                }
                _dreamAccomplishedLayout.IsVisible = true;
                return;
            }
            DFNFirebaseAnalyticsManager.Instance.SendEvent("df_click_dream_canceldone", "title", viewModel.Description);
            viewModel.Accomplished = 0;
        }

        /// <summary>
        /// Returns true on both paths, so the back press is always treated as handled here. A
        /// visible popup is closed first; only otherwise is the page popped.
        /// </summary>
        bool IPressBackButton.PressBackButton()
        {
            if (_dreamAccomplishedLayout?.IsVisible == true)
            {
                _dreamAccomplishedLayout.IsVisible = false;
                return true;
            }
            CynenoPageManager.Instance.Pop(this);
            return true;
        }

        /// <summary>
        /// Sends the view event and lets each related section run its own appearing logic; all of
        /// it is skipped when no view model is bound.
        /// </summary>
        public override void OnAppearing()
        {
            var viewModel = BindingContext as DFAItemViewModel;
            if (viewModel == null)
            {
                return;
            }
            DFNFirebaseAnalyticsManager.Instance.SendEvent("df_view_dream_detail", "title", viewModel.Description);
            _milestoneLayout.OnAppearing();
            _habitLayout.OnAppearing();
            _taskLayout.OnAppearing();
        }

        /// <summary>
        /// Asks for confirmation with a truncated, quoted description and a checkbox for also
        /// deleting related items. The answer arrives in OnDeleteConfirmed.
        /// </summary>
        public void OnDelete(object sender, EventArgs e)
        {
            var viewModel = BindingContext as DFAItemViewModel;
            if (viewModel == null)
            {
                return;
            }
            var targetMessage = viewModel.Description;
            targetMessage = DFCStringService.TruncateString(targetMessage);
            CynenoPopupLayout.Instance.DisplayAlertWithCheckBox(
                "",
                "\"" + targetMessage + "\" " + LocalString.delete_message,
                LocalString.delete_confirm_text,
                ThemePurple.PurpleCommonString.Cancel_text,
                LocalString.Delete_related_items_text,
                OnDeleteConfirmed
            );


        }

        /// <summary>
        /// Acts only when the sender is a CynenoPopupCallbackObject whose Result is true; a cancel
        /// or any other sender leaves everything unchanged. With the checkbox ticked, habits, tasks
        /// and milestones linked to this dream are each flagged Deleted = 1 and removed from the
        /// manager. The dream itself is only flagged Deleted = 1 before the page is popped.
        /// </summary>
        public void OnDeleteConfirmed(object sender, EventArgs e)
        {
            var viewModel = BindingContext as DFAItemViewModel;
            if (viewModel == null)
            {
                return;
            }

            if (!(sender is CynenoPopupCallbackObject))
                return;

            CynenoPopupCallbackObject cynenoPopupCallbackObject = (CynenoPopupCallbackObject)sender;

            if (cynenoPopupCallbackObject.Result)
            {
                // The explicit comparison with true means only a ticked checkbox deletes related
                // items.
                if (cynenoPopupCallbackObject.CheckBoxResult == true)
                {
                    var habitList =
                        DFAItemViewModelManager.Instance.GetViewModelList("habit", viewModel.Id);
                    foreach (var item in habitList)
                    {
                        item.Deleted = 1;
                        DFAItemViewModelManager.Instance.Remove(item);
                    }

                    var taskList =
                        DFAItemViewModelManager.Instance.GetViewModelList("task", viewModel.Id);
                    foreach (var item in taskList)
                    {
                        item.Deleted = 1;
                        DFAItemViewModelManager.Instance.Remove(item);
                    }

                    var milestoneList =
                        DFAItemViewModelManager.Instance.GetViewModelList("milestone", viewModel.Id);
                    foreach (var item in milestoneList)
                    {
                        item.Deleted = 1;
                        DFAItemViewModelManager.Instance.Remove(item);
                    }
                }


                viewModel.Deleted = 1;
                CynenoPageManager.Instance.Pop(this);
            }
        }

        /// <summary>
        /// Places fixed-position parts from design constants, then fits the scroll area between the
        /// description and the action bar. The description is measured against a fixed width, so a
        /// longer description pushes the content down. For example, with a title Y of 40, a
        /// measured height of 60 and a top margin of 16, contentDy is 116, and the scroll view gets
        /// the height minus 116 minus the action bar height.
        /// </summary>
        protected override void LayoutChildren(double x, double y, double width, double height)
        {
            var descriptionSizeRequest = _descriptionLayout.Measure(CynenoDesignItemDetail.DetailCommonEditTitle.Width, height);
            _descriptionLayout.Layout(new Rectangle(new Point(x + CynenoDesignItemDetail.DetailCommonEditTitle.X, y + CynenoDesignItemDetail.DetailCommonEditTitle.Y), descriptionSizeRequest.Request));

            _actionLayout.Layout(CynenoDesignItemDetail.BottomAction.RectangleInLayoutFromBottom(x, y, width, height));
            _backButton.Layout(CynenoDesignItemDetail.BackButton.RectangleInLayout(x, y));
            _wizardCornerImage.Layout(CynenoDesignItemDetail.DetailDreamWizardCornerImage.RectangleInLayout(x, y));

            var contentDy = CynenoDesignItemDetail.DetailCommonEditTitle.Y +
                            descriptionSizeRequest.Request.Height +
                            CynenoDesignItemDetail.DreamSubItemMarginScrollVerticalTop.Value;
            _contentScrollLayout.Layout(new Rectangle(x, y + contentDy, width, height - contentDy - CynenoDesignItemDetail.BottomAction.Height));

            // The popup is laid out only once it exists, covering the whole layout.
            _dreamAccomplishedLayout?.Layout(new Rectangle(x, y, width, height));
        }
    }
}
