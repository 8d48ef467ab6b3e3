/*
 * Sets up the application: it picks the purple theme, builds the main page, starts loading wizard
 * items in the background, tries a quick login, and reports lifecycle events to analytics,
 * refreshing the main layout on start and resume.
 */
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Cyneno
{
	public partial class App : Application
	{
		static App _instance;
		public static App Instance
		{
			get
			{
				if (_instance == null)
					_instance = new App();
				return _instance;
			}
		}

		public App()
		{
			InitializeComponent();

			CynenoThemeSetting.Theme = CynenoThemeSetting.CynenoTheme.Purple;

			var tempHome = CynenoPurpleMainPage.Instance;

			// Started with Task.Run and not awaited, so the constructor goes on to the login
			// attempt and the MainPage assignment without waiting for the wizard items.
			Task.Run(async () =>
			{
				await DFDWizardItemManager.Instance.SelectWizardItems();
			});

			DFNAppManager.Instance.FindAccountAndTryQuickLogin();

			MainPage = tempHome;
		}

		protected override void OnStart()
		{
			DFNFirebaseAnalyticsManager.Instance.SendEvent("df_app_start");

			// Start and resume both log their event first and then refresh the main layout.
			CynenoPurpleMainLayout.Instance.RefreshLayout();
		}

		protected override void OnSleep()
		{
			DFNFirebaseAnalyticsManager.Instance.SendEvent("df_app_sleep");
		}

		protected override void OnResume()
		{
			DFNFirebaseAnalyticsManager.Instance.SendEvent("df_app_resume");

			CynenoPurpleMainLayout.Instance.RefreshLayout();
		}
	}
}
