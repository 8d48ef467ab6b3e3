/*
 * Runs an intro screen that stacks a landing layout and, after the guide finishes, a shared login
 * layout, swapping them by fading opacity over 250 ms and toggling InputTransparent so only the
 * shown one takes touches. The landing's next button opens a guide popup; on success the login
 * layout is added lazily and shown, otherwise the landing is shown again. A stage field records
 * which layout is current and drives the back-button handling. Both children get bounds one unit
 * larger than this layout on every side.
 */
using System;
using Xamarin.Forms;

namespace Cyneno
{
    public class DFCPurpleIntroLayout : DFALayout, IPressBackButton
    {
		// Singleton.
		private static DFCPurpleIntroLayout _instance;
		public static DFCPurpleIntroLayout Instance
		{
			get
			{
				// Created on first access; the constructor is private, so every caller shares this
				// one instance.
				return _instance ?? (_instance = new DFCPurpleIntroLayout());
			}
		}

		private DFCPurpleIntroLayout()
		{
			BackgroundColor = Color.Transparent;

            // Create landing layout.
            _landingLayout = DFCLayoutThemeFactory.Instance.GetLandingLayout();
			Children.Add(_landingLayout);
			// Starts hidden and ignores touches until StartIntro fades it in.
			_landingLayout.Opacity = 0.0;
			_landingLayout.InputTransparent = true;
			_landingLayout.OnNextButton += OnTutorial;
			_landingLayout.OnLoginButton += OnFastLogin;

			_currentIntroStage = IntroStage.DF_INTRO_LANDING;
		}

		private void OnTutorial(object sender, EventArgs e)
		{
			DFNFirebaseAnalyticsManager.Instance.SendEvent("df_click_landing_getstarted");
			CynenoPopupLayout.Instance.DisplayGuideLayoutInIntroLayout(OnGuideComplete);
		}

		private void OnGuideComplete(object sender, DFCBooleanEventArgs e)
		{
			if (e.Result)
			{
				// The flag is static, so the login layout joins Children only once, before the
				// first OnSignUp call.
				if (!IsPurpleLoginLayoutInitialized)
				{
					InitializeLoginLayout();
				}

				// OpenLogin shows nothing unless the login layout was already added, which is why
				// initialization comes first.
				OnSignUp(this, EventArgs.Empty);
			}
			else
			{
				StartIntro();
			}
		}

		private void InitializeLoginLayout()
		{
			DFCPurpleLoginLayout.Instance.Opacity = 0.0;
			DFCPurpleLoginLayout.Instance.InputTransparent = true;
			Children.Add(DFCPurpleLoginLayout.Instance);
			IsPurpleLoginLayoutInitialized = true;
		}

		enum IntroStage
        {
			DF_INTRO_LANDING,
            DF_INTRO_LOGIN
		}
		/// <summary>
		/// Guards every use of DFCPurpleLoginLayout.Instance, so it is never faded or laid out
		/// before it is a child.
		/// </summary>
		static bool IsPurpleLoginLayoutInitialized = false;

		private IntroStage _currentIntroStage;
        private readonly DFCLandingLayout _landingLayout;

		public void StartIntro()
		{
			DFNFirebaseAnalyticsManager.Instance.SendEvent("df_view_landing");
			OpenLandingLayout();
		}

		public void OpenLandingLayout()
		{
			_currentIntroStage = IntroStage.DF_INTRO_LANDING;

			if (IsPurpleLoginLayoutInitialized)
			{
				DFCPurpleLoginLayout.Instance.FadeTo(0, 250);
				DFCPurpleLoginLayout.Instance.InputTransparent = true;
			}

			_landingLayout.FadeTo(1.0, 250);
			_landingLayout.InputTransparent = false;
		}

		public void OnSignUp(object sender, EventArgs e)
        {
            OpenLogin();
		}

		private void OpenLogin()
		{
			_currentIntroStage = IntroStage.DF_INTRO_LOGIN;

            if (IsPurpleLoginLayoutInitialized)
            {
                DFCPurpleLoginLayout.Instance.FadeTo(1.0, 250);
                DFCPurpleLoginLayout.Instance.InputTransparent = false;
                // Requests a new layout pass so LayoutChildren gives the login layout its bounds.
                InvalidateLayout();
            } 
		}

        private void OnFastLogin(object sender, EventArgs e)
        {
			DFNFirebaseAnalyticsManager.Instance.SendEvent("df_view_signin");
			CynenoPopupLayout.Instance.DisplayFastLoginLayout();
		}

		bool IPressBackButton.PressBackButton()
		{
			// Returning true marks the back press as handled; in the landing stage it is left to
			// the caller.
			switch (_currentIntroStage)
			{
				case IntroStage.DF_INTRO_LANDING:
					return false;

				case IntroStage.DF_INTRO_LOGIN:

					// The guide reports to OnGuideComplete again, which reopens either the login
					// or the landing.
					CynenoPopupLayout.Instance.DisplayGuideLayoutLastPage(OnGuideComplete);

					if(IsPurpleLoginLayoutInitialized)
                    {
						DFCPurpleLoginLayout.Instance.InputTransparent = true;
						DFCPurpleLoginLayout.Instance.FadeTo(0, 250);
						return true;
					}

					// In the login stage without an added login layout, the press is reported as
					// unhandled.
					break;
			}

			return false;
		}

		protected override void LayoutChildren(double x, double y, double width, double height)
		{
			// Extends one unit past each edge; for example, bounds (0,0,360,640) become
			// (-1,-1,362,642).
			_landingLayout.Layout(new Rectangle(x - 1, y - 1, width + 2, height + 2));

			if (IsPurpleLoginLayoutInitialized)
			{
				DFCPurpleLoginLayout.Instance.Layout(new Rectangle(x - 1, y - 1, width + 2, height + 2));
			}
		}
	}
}
