/*
 * Runs the app's login and logout flow. Both login paths either load every data model and replace
 * the intro page with the themed menu, or fall back to Logout. Logout signs out of the provider,
 * deletes stored accounts, clears cached data and notifications, and returns to the intro.
 * InitData and ClearData share the ModelInitialized flag. Each path that turns the activity
 * indicator on also turns it off, through InitData, a catch block or Logout.
 */
using System;
using Cyneno.Modules.Auth;
using System.Threading.Tasks;
using Xamarin.Forms;
using Cyneno.Modules.Data;
using Cyneno.Modules.NotificationTest;

namespace Cyneno
{
    public class DFNAppManager
    {
        /// <summary>
        /// Created on the first read of Instance and reused after that.
        /// </summary>
        static DFNAppManager _instance;

        /// <summary>
        /// Holds the SelectItemAndTag result from the last InitData; ClearData resets it to false.
        /// </summary>
        public bool ModelInitialized { get; private set; } = false;

        public static DFNAppManager Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new DFNAppManager();
                }

                return _instance;
            }
        }

        private DFNAppManager()
        {
            // For singleton
        }

        /// <summary>
        /// Succeeds only when a stored account is found and CheckToken accepts it. Any other
        /// outcome ends in Logout and false, including an exception thrown while loading data or
        /// navigating.
        /// </summary>
        public async Task<bool> FindAccountAndTryQuickLogin()
        {
            if (await DFMAuthManager.Instance.FindAccount())
            {
                CynenoPurpleMainLayout.Instance.SetActivityIndicator(true);

                if (await DFMAuthManager.Instance.CheckToken())
                {
                    try
                    {
                        await InitData();
                        DFNFirebaseAnalyticsManager.Instance.SendEvent("df_info", "Email", DFMAuthManager.Instance.DFMUser.Email);

                        CynenoPageManager.Instance.Pop(DFCPurpleIntroLayout.Instance);
                        // The menu layout pushed depends on CynenoSetting.IsVioletTheme.
                        CynenoPageManager.Instance.Push(CynenoSetting.IsVioletTheme ? DFCVioletMenuLayout.Instance : DFCMenuLayout.Instance);
                    }
                    catch
                    {
                        CynenoPurpleMainLayout.Instance.SetActivityIndicator(false);
                        Logout();
                        return false;
                    }

                    return true;
                }
            }

            Logout();
            return false;
        }

        /// <summary>
        /// Runs the same steps after login as the quick path, but the indicator is turned on before
        /// the login call rather than after an account is found.
        /// </summary>
        public async Task<bool> SaveAccountAndTryNormalLogin()
        {
            CynenoPurpleMainLayout.Instance.SetActivityIndicator(true);

            if (await DFMAuthManager.Instance.ProcessLoginAndGetAccessToken())
            {
                try
                {
                    await InitData();
                    DFNFirebaseAnalyticsManager.Instance.SendEvent("df_info", "Email", DFMAuthManager.Instance.DFMUser.Email);

                    CynenoPageManager.Instance.Pop(DFCPurpleIntroLayout.Instance);
                    CynenoPageManager.Instance.Push(CynenoSetting.IsVioletTheme ? DFCVioletMenuLayout.Instance : DFCMenuLayout.Instance);
                }
                catch
                {
                    CynenoPurpleMainLayout.Instance.SetActivityIndicator(false);
                    Logout();
                    return false;
                }

                return true;
            }

            Logout();
            return false;
        }

        public void Logout()
        {
            // The null-conditional with ?? false skips provider logout when there is no account or
            // its Properties lack a Type key.
            if (DFMAuthManager.Instance.DFMAccount?.Properties.ContainsKey("Type") ?? false)
            {
                if (DFMAuthManager.Instance.DFMAccount.Properties["Type"] == "facebook")
                {
                    DependencyService.Get<IFacebookManager>().Logout();
                }

                if (DFMAuthManager.Instance.DFMAccount.Properties["Type"] == "google")
                {
                    DependencyService.Get<IGoogleManager>().Logout();
                }
            }

            // Stored accounts are deleted whatever the provider type is.
            DFMAuthManager.Instance.DeleteAccounts();

            ClearData();
            CynenoPurpleMainLayout.Instance.SetActivityIndicator(false);

            CynenoPurpleMainLayout.Instance.PopToRoot();
            DFCPurpleIntroLayout.Instance.StartIntro();
            // The violet menu is re-initialized only when that theme is active.
            if (CynenoSetting.IsVioletTheme)
            {
                DFCVioletMenuLayout.Instance.Initialize();
            }

            CynenoSetting.IsAlreadyShownDreamAddTooltip = false;
        }

        #region data functions

        async Task<bool> InitData()
        {
            // The four loads run concurrently. WhenAll throws if any of them throws, and the
            // callers' catch blocks turn that into a logout. Only result[1], from
            // SelectItemAndTag, is read, so a false from the other loads does not stop login.
            var result = await Task.WhenAll(new Task<bool>[] { DFMDataQuoteManagerV2.Instance.InitViewModels(), DFAItemModelManager.Instance.SelectItemAndTag(), DFAItemHistoryManager.Instance.SelectItemHistory(), CynenoLocalDB.Instance.LoadSetting() });

            ModelInitialized = result[1];
            CynenoPurpleMainLayout.Instance.SetActivityIndicator(false);
            CynenoPurpleMainLayout.Instance.RefreshLayout();

            // Returns true whenever the loads complete without throwing.
            return true;
        }

        void ClearData()
        {
            CynenoPurpleMainLayout.Instance.SetActivityIndicator(false);

            // This call is not awaited, so the clears below run without waiting for it to finish.
            DFNotifier.Current.CancelAllNotificationAsync();

            DFAItemModelManager.Instance.ClearItemAndTag();
            DFAItemHistoryManager.Instance.ClearItemHistory();
            DFMDataQuoteManagerV2.Instance.ClearQuote();

            ModelInitialized = false;
        }
        #endregion
    }
}
