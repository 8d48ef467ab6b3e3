/*
 * Keeps one lazily created local SQLite store for per-user notification settings and moves them to
 * and from the static CynenoSetting values. The constructor resolves the database path through
 * DependencyService, opens an async connection and creates the CynenoLocalSetting table, blocking
 * until that finishes. SaveSetting copies CynenoSetting into the shared LocalSetting object and
 * writes it as the row keyed by the signed-in user's Id. LoadSetting reads that row back into
 * CynenoSetting and reschedules notifications, or applies defaults when no row can be read.
 * Because LoadSetting replaces LocalSetting, a later SaveSetting writes the loaded object.
 */
using Cyneno.Modules.Auth;
using SQLite;
using System.Threading.Tasks;
using Cyneno.Modules.Utility;
using Xamarin.Forms;
using Xamarin.Essentials;
using System;
using Cyneno;

namespace Cyneno
{
    public class CynenoLocalDB
    {
        readonly SQLiteAsyncConnection database;
        private CynenoLocalSetting _localSetting;
        /// <summary>
        /// Built on the first read of Instance and returned on every later read.
        /// </summary>
        static CynenoLocalDB _instance;

        public CynenoLocalSetting LocalSetting
        {
            get
            {
                return _localSetting;
            }

            set
            {
                _localSetting = value;
            }
        }

        public static CynenoLocalDB Instance
        {
            get
            {
                if(_instance == null)
                {
                    _instance = new CynenoLocalDB();
                }

                return _instance;
            }
        }

        /// <summary>
        /// Private, so Instance is the only way to get a CynenoLocalDB. Any exception from path
        /// lookup, opening or table creation is caught and dropped, so construction itself does not
        /// throw.
        /// </summary>
        CynenoLocalDB()
        {
            LocalSetting = new CynenoLocalSetting();
            try
            {
                string localFilePath = DependencyService.Get<IFileHelper>().GetLocalFilePath(CynenoSetting.LocalDBFileName);
                database = new SQLiteAsyncConnection(localFilePath);

                // Wait blocks the constructor until the table exists, so the first save or load
                // finds it in place.
                database.CreateTableAsync<CynenoLocalSetting>().Wait();
            }
            catch (Exception)
            {
            }
        }


        /// <summary>
        /// Copies the current CynenoSetting values into LocalSetting under the signed-in user's Id.
        /// With no user, nothing is written. InsertOrReplace keeps one row per user, so a later
        /// save overwrites the earlier one.
        /// </summary>
        public async void SaveSetting()
        {
            if (DFMAuthManager.Instance?.DFMUser?.Id != null)
            {
                LocalSetting.Id = DFMAuthManager.Instance.DFMUser.Id;
                LocalSetting.MorningNotificationTime = CynenoSetting.MorningNotificationTime;
                LocalSetting.NightNotificationTime = CynenoSetting.NightNotificationTime;
                LocalSetting.MorningNotificationEnabled = CynenoSetting.MorningNotificationEnabled;
                LocalSetting.NightNotificationEnabled = CynenoSetting.NightNotificationEnabled;

                try
                {

                    // Wait blocks until the write completes; an exception from it is caught and
                    // ignored.
                    database.InsertOrReplaceAsync(LocalSetting).Wait();

                }
                catch (Exception)
                {
                }
            }

        }

        /// <summary>
        /// Returns true only when a row for the signed-in user was read and copied into
        /// CynenoSetting. If the read throws or yields null, the defaults are applied and false is
        /// returned; with a null user Id, nothing changes and false is returned.
        /// </summary>
        public async System.Threading.Tasks.Task<bool> LoadSetting()
        {
            if (DFMAuthManager.Instance.DFMUser.Id != null)
            {
                try
                {
                    LocalSetting = await database.GetAsync<CynenoLocalSetting>(DFMAuthManager.Instance.DFMUser.Id);
                }
                catch
                {
                    await SetDefaultLocalNotification();
                    return false;
                }

                if (LocalSetting != null)
                {
                    CynenoSetting.MorningNotificationTime = LocalSetting.MorningNotificationTime;
                    CynenoSetting.MorningNotificationEnabled = LocalSetting.MorningNotificationEnabled;
                    CynenoSetting.NightNotificationTime = LocalSetting.NightNotificationTime;
                    CynenoSetting.NightNotificationEnabled = LocalSetting.NightNotificationEnabled;

                    // Notifications are rescheduled from the values just copied, so the loaded
                    // times take effect at once.
                    await DFCNotificationManager.Instance.ResetNotificationsAsync();
                    return true;
                }
                else
                {
                    await SetDefaultLocalNotification();

                    return false;
                }
            }

            return false;
        }

        /// <summary>
        /// Defaults are the morning reminder on at 07:00 and the night reminder off at 22:00. They
        /// are applied to CynenoSetting only and are not saved here.
        /// </summary>
        private async Task SetDefaultLocalNotification()
        {
            CynenoSetting.MorningNotificationEnabled = true;
            CynenoSetting.MorningNotificationTime = new TimeSpan(hours: 7, minutes: 0, seconds: 0);
            CynenoSetting.NightNotificationEnabled = false;
            CynenoSetting.NightNotificationTime = new TimeSpan(hours: 22, minutes: 0, seconds: 0);

            // Rescheduling makes the defaults take effect without waiting for a save.
            await DFCNotificationManager.Instance.ResetNotificationsAsync();
        }
    }

}
