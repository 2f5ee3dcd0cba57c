/*
 * Sends action logs to the IActionLogService that DependencyService resolves. Arguments are turned
 * into a JSON string that StringUtility.Truncate limits to MaximumArgLength. Callers can await
 * AddActionLogAsync, or call AddActionLog to start the work on the thread pool and return at once.
 */
using System.Threading.Tasks;
using Newtonsoft.Json;
using Xamarin.Forms;
using GalbeRio.Client.Interfaces;
using GalbeRio.Common.Helpers;

namespace GalbeRio.Helpers
{
    public class ActionLogUtility
    {
        private const int MaximumArgLength = 255;

        private readonly IActionLogService _actionLogService;
        private static ActionLogUtility _instance;
        private static readonly object Padlock = new object();

        public static ActionLogUtility Instance
        {
            get
            {
                lock (Padlock)
                {
                    // The lock makes the first access create just one shared instance even under
                    // concurrent calls. The public constructor still allows separate instances.
                    return _instance ?? (_instance = new ActionLogUtility());
                }
            }
        }

        public ActionLogUtility()
        {
            // Resolved once per instance, so the service must be registered before the first
            // Instance access.
            _actionLogService = DependencyService.Get<IActionLogService>();
        }

        public async Task AddActionLogAsync(string actionType, object arguments)
        {
            var args = GenerateArgs(arguments);
            await _actionLogService.AddActionLogAsync(actionType, args);
        }

        public void AddActionLog(string actionType, object arguments)
        {
            // The task is not awaited or kept, so the caller cannot learn when it finishes or
            // whether the service call failed.
            Task.Run(async () =>
            {
                var args = GenerateArgs(arguments);
                return await _actionLogService.AddActionLogAsync(actionType, args);
            });
        }
        private string GenerateArgs(object arguments)
        {
            if (arguments == null)
            {
                // Null arguments give an empty string rather than the JSON text "null".
                return string.Empty;
            }
            // For example, new { Id = 5 } serializes to {"Id":5} and is then passed to Truncate
            // with the 255 limit.
            return StringUtility.Truncate(JsonConvert.SerializeObject(arguments), MaximumArgLength);
        }
    }
}
