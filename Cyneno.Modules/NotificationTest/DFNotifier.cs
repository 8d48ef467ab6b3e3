/*
 * Keeps scheduled daily notification requests in memory, keyed by integer id, behind one lazily
 * created shared instance. Every access to the dictionary locks on it. The async methods finish
 * their work before returning and hand back already completed tasks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Cyneno.Modules.NotificationTest {
    /// <summary>
    /// The daily notifications scheduled by the app, by id. The device's notification service itself is not
    /// part of the app: this keeps the requests it is given.
    /// </summary>
    public class DFNotifier {
        private static DFNotifier _current;
        /// <summary>
        /// Created on first access and reused after that.
        /// </summary>
        public static DFNotifier Current => _current ?? (_current = new DFNotifier());

        private readonly Dictionary<int, DFNotificationRequest> _requests = new Dictionary<int, DFNotificationRequest>();

        public IList<DFNotificationRequest> Requests {
            // Copied and sorted by Id under the lock, so later adds or cancels don't change a list
            // already returned.
            get { lock (_requests) { return _requests.Values.OrderBy(r => r.Id).ToList(); } }
        }

        public Task<object> GetNotificationRequestAsync(int id) {
            lock (_requests) {
                _requests.TryGetValue(id, out var request);
                // An unknown id gives a completed task whose result is null, and the request is
                // typed as object.
                return Task.FromResult<object>(request);
            }
        }

        public Task AddDailyNotificationAsync(int id, string title, string body, TimeSpan time, AndroidRequestOptions options) {
            lock (_requests) {
                // A repeated id overwrites the earlier request instead of adding a second one.
                _requests[id] = new DFNotificationRequest { Id = id, Title = title, Body = body, Time = time, Options = options };
            }
            return Task.CompletedTask;
        }

        public Task EditDailyNotificationAsync(int id, string title, string body, TimeSpan time, AndroidRequestOptions options) {
            // Editing is an add under the same id, which replaces the stored request.
            return AddDailyNotificationAsync(id, title, body, time, options);
        }

        public Task CancelNotificationAsync(int id) {
            lock (_requests) {
                // Removing an id that isn't present does nothing.
                _requests.Remove(id);
            }
            return Task.CompletedTask;
        }

        public Task CancelAllNotificationAsync() {
            lock (_requests) {
                _requests.Clear();
            }
            return Task.CompletedTask;
        }
    }
}
