/*
 * Schedules two daily local notifications from user settings: a morning one carrying today's quote
 * and an evening one with a randomly chosen reminder. ResetNotificationsAsync first requires a
 * signed-in user. For each id it adds the request when none exists, edits it otherwise, or cancels
 * it when disabled, and then saves settings. Both requests share one set of Android display
 * options.
 */
using Cyneno.Modules.NotificationTest;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Cyneno
{
	/// <summary>
	/// Keeps the morning quote notification (id 101) and the evening reminder (id 201) in line with
	/// the on/off flags and times in CynenoSetting.
	/// </summary>
	public class DFCNotificationManager
	{
		#region singletone
		static DFCNotificationManager _instance;
		public static DFCNotificationManager Instance
		{
			get
			{
				if (_instance == null)
				{
					_instance = new DFCNotificationManager();
				}
				return _instance;
			}
		}
		#endregion

		/// <summary>
		/// Built once in the private constructor and passed to every add and edit call, so both
		/// notifications use the same channel, colours and icon.
		/// </summary>
		readonly AndroidRequestOptions _androidNotificationOptions;
		private DFCNotificationManager()
		{
			_androidNotificationOptions = new AndroidRequestOptions()
			{
				AndroidChannelName = "Daily Notification",
				AndroidColor = 0x8C4ECB,
				AndroidLedColor = 0x8C4ECB,
				AndroidIconName = "notificationicon"
			};
		}

		public async Task ResetNotificationsAsync()
		{
			// Without a user id nothing is scheduled, cancelled or saved; the method only logs the
			// condition and returns.
			if (string.IsNullOrWhiteSpace(Modules.Auth.DFMAuthManager.Instance?.DFMUser?.Id))
			{
				DFLog.W($"string.IsNullOrWhiteSpace(Modules.Auth.DFMAuthManager.Instance?.DFMUser?.Id): {string.IsNullOrWhiteSpace(Modules.Auth.DFMAuthManager.Instance?.DFMUser?.Id)}");
				return;
			}

			// If today's quote is unavailable, the morning notification is left as it is; turning
			// it off, the evening reminder and the save still apply.
			var todayQuoteAvailable = await Modules.Data.DFMDataQuoteManagerV2.Instance.GetQuote(Modules.Auth.DFMAuthManager.Instance.GetTodayQuotePriority()) != null;

			DFLog.W($"ResetNotificationsAsync start");
			if (CynenoSetting.MorningNotificationEnabled && todayQuoteAvailable)
			{
				var quote = await Modules.Data.DFMDataQuoteManagerV2.Instance.GetQuote(Modules.Auth.DFMAuthManager.Instance.GetTodayQuotePriority());

				string quoteStr = quote.Description;
				string quoteAuthor = quote.Author;
				// A null, empty or whitespace author is replaced by the localized anonymous text,
				// so the title never ends with a bare dash.
				if (string.IsNullOrWhiteSpace(quoteAuthor))
					quoteAuthor = Localization.LocalString.Anonymous_text;

				string quoteTitle = $"Quote of the day - {quoteAuthor}";

				// Adding when no request exists and editing otherwise leaves one request per id;
				// the add, edit and cancel calls are made without await, so the method can reach
				// the save before they finish.
				if (await DFNotifier.Current.GetNotificationRequestAsync(101) == null)
					DFNotifier.Current.AddDailyNotificationAsync(101, quoteTitle, quoteStr, CynenoSetting.MorningNotificationTime, _androidNotificationOptions);
				else
					DFNotifier.Current.EditDailyNotificationAsync(101, quoteTitle, quoteStr, CynenoSetting.MorningNotificationTime, _androidNotificationOptions);

			}
			else if (!CynenoSetting.MorningNotificationEnabled)
			{
				DFNotifier.Current.CancelNotificationAsync(101);
			}

			if (CynenoSetting.NightNotificationEnabled)
			{
				// Each call picks a fresh random reminder, so editing an existing evening request
				// can change its text.
				if (await DFNotifier.Current.GetNotificationRequestAsync(201) == null)
					DFNotifier.Current.AddDailyNotificationAsync(201, "Daily progress reminder", GetRandomReminderMessage(), CynenoSetting.NightNotificationTime, _androidNotificationOptions);
				else
					DFNotifier.Current.EditDailyNotificationAsync(201, "Daily progress reminder", GetRandomReminderMessage(), CynenoSetting.NightNotificationTime, _androidNotificationOptions);
			}
			else
			{
				DFNotifier.Current.CancelNotificationAsync(201);
			}

			// Settings are saved only when a user is signed in.
			CynenoLocalDB.Instance.SaveSetting();
		}
		private static string GetRandomReminderMessage()
		{
			string[] messageArray =
			{
				"Shall we take a quick look at your goals for today? 😃",
				"Do you have a minute to check your progress? 😙",
				"Don't forget to check your progress before going to bed. 💤",
				"You didn't forget about your goals for today, right ? 😅",
				"Check to see if you’ve achieved all your goals 😎"
			};
			// Next(5) returns 0 to 4, one valid index into the five messages.
			return messageArray[new Random().Next(messageArray.Length)];
		}
	}
}
