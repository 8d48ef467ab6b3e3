/*
 * Forwards analytics events, bare, with one name/value pair or with a dictionary of parameters, to
 * the platform IFirebaseAnalytics service resolved once through the Xamarin.Forms
 * DependencyService.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Dynamic;
using Xamarin.Forms;

namespace Cyneno
{
	public class DFNFirebaseAnalyticsManager
	{
		#region singletone
		private static DFNFirebaseAnalyticsManager _instance;
		public static DFNFirebaseAnalyticsManager Instance
		{
			get
			{
				if (_instance == null)
				{
					_instance = new DFNFirebaseAnalyticsManager();
				}
				return _instance;
			}
		}
		#endregion

		/// <summary>
		/// Null when no platform implementation is registered; every SendEvent overload calls it
		/// through ?., so events are then silently dropped.
		/// </summary>
		private IFirebaseAnalytics EventTracker { get; set; }

		private DFNFirebaseAnalyticsManager()
		{
			EventTracker = DependencyService.Get<IFirebaseAnalytics>();
		}

		public void SendEvent(string eventId)
		{
			EventTracker?.SendEvent(eventId);
		}

		public void SendEvent(string eventId, string paramName, string value)
		{
			EventTracker?.SendEvent(eventId, paramName, value);
		}

		public void SendEvent(string eventId, IDictionary<string, string> parameters)
		{
			EventTracker?.SendEvent(eventId, parameters);
		}
	}
}
