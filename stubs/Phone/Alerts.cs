// Stand-in for the phone's alert dialogs: records every alert, action sheet and text prompt the app
// shows and answers it from a queue that a test or driver may fill, else with Cancel.
using System.Collections.Concurrent;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace GalbeRio.Stubs.Phone
{
    /// <summary>One alert or action sheet as the user saw it.</summary>
    public class ShownAlert
    {
        public string Title { get; set; }
        public string Message { get; set; }
        public string Accept { get; set; }
        public string Cancel { get; set; }
        public string[] Buttons { get; set; }
        public override string ToString() => $"{Title}: {Message}";
    }

    public class Alerts
    {
        readonly List<ShownAlert> _shown = new List<ShownAlert>();

        /// <summary>Answers for the next dialogs, in order: an alert takes "accept" for its
        /// accept button; an action sheet takes the text of the button to tap; a prompt takes the
        /// text typed and accepted.</summary>
        public ConcurrentQueue<string> Answers { get; } = new ConcurrentQueue<string>();

        public IReadOnlyList<ShownAlert> Shown
        {
            get
            {
                lock (_shown)
                {
                    return _shown.ToArray();
                }
            }
        }

        internal Alerts()
        {
            MessagingCenter.Subscribe<Page, AlertArguments>(this, Page.AlertSignalName, (page, args) =>
            {
                Record(new ShownAlert { Title = args.Title, Message = args.Message, Accept = args.Accept, Cancel = args.Cancel });
                args.SetResult(Answers.TryDequeue(out var answer) && answer == "accept");
            });
            MessagingCenter.Subscribe<Page, ActionSheetArguments>(this, Page.ActionSheetSignalName, (page, args) =>
            {
                Record(new ShownAlert { Title = args.Title, Cancel = args.Cancel, Accept = args.Destruction, Buttons = new List<string>(args.Buttons).ToArray() });
                args.SetResult(Answers.TryDequeue(out var answer) ? answer : args.Cancel);
            });
            MessagingCenter.Subscribe<Page, PromptArguments>(this, Page.PromptSignalName, (page, args) =>
            {
                Record(new ShownAlert { Title = args.Title, Message = args.Message, Accept = args.Accept, Cancel = args.Cancel });
                args.SetResult(Answers.TryDequeue(out var answer) ? answer : null);
            });
        }

        void Record(ShownAlert alert)
        {
            System.Console.WriteLine($"[phone] alert {alert}");
            lock (_shown)
            {
                _shown.Add(alert);
            }
        }
    }
}
