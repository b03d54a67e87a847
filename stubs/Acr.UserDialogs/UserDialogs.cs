// Stand-in for Acr.UserDialogs: UserDialogs.Instance, IUserDialogs and IProgressDialog as the app
// calls them. There is no screen: each message shown is written to the console and kept in
// Messages; confirmations and action sheets take the answer queued in ConfirmAnswers /
// ActionSheetAnswers, else the affirmative button / the first choice.
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace Acr.UserDialogs
{
    public interface IUserDialogs
    {
        Task AlertAsync(string message, string title = null, string okText = null);
        Task<bool> ConfirmAsync(string message, string title = null, string okText = null, string cancelText = null);
        Task<string> ActionSheetAsync(string title, string cancel, string destructive, CancellationToken? cancelToken = null, params string[] buttons);
        void Toast(string message);
        IProgressDialog Loading(string title = null, bool show = true);
    }

    public interface IProgressDialog : IDisposable
    {
        string Title { get; set; }
        bool IsShowing { get; }
        void Show();
        void Hide();
    }

    public static class UserDialogs
    {
        public static IUserDialogs Instance { get; set; } = new ConsoleUserDialogs();
    }

    public class ConsoleUserDialogs : IUserDialogs
    {
        readonly List<string> messages = new List<string>();

        /// <summary>Answers for the next ConfirmAsync calls, taken in order.</summary>
        public Queue<bool> ConfirmAnswers { get; } = new Queue<bool>();

        /// <summary>Answers (button texts) for the next ActionSheetAsync calls, taken in order.</summary>
        public Queue<string> ActionSheetAnswers { get; } = new Queue<string>();

        /// <summary>How many loading dialogs are showing.</summary>
        public int LoadingShowing { get; private set; }

        /// <summary>Every message shown so far, as written to the console.</summary>
        public IReadOnlyList<string> Messages
        {
            get { lock (messages) return messages.ToArray(); }
        }

        internal void Write(string kind, string title, string message)
        {
            var line = string.IsNullOrEmpty(title) ? kind + ": " + message : kind + ": " + title + ": " + message;
            lock (messages)
                messages.Add(line);
            Console.WriteLine(line);
        }

        /// <summary>
        /// okText is ignored here, whereas the library puts it on the alert's button.
        /// </summary>
        public Task AlertAsync(string message, string title = null, string okText = null)
        {
            Write("Alert", title, message);
            return Task.CompletedTask;
        }

        public Task<bool> ConfirmAsync(string message, string title = null, string okText = null, string cancelText = null)
        {
            Write("Confirm", title, message);
            bool answer;
            lock (ConfirmAnswers)
                answer = ConfirmAnswers.Count == 0 || ConfirmAnswers.Dequeue();
            Console.WriteLine("  -> " + (answer ? okText ?? "Ok" : cancelText ?? "Cancel"));
            return Task.FromResult(answer);
        }

        /// <summary>
        /// The destructive text is never listed or returned here, and cancelToken is ignored,
        /// whereas the library shows the destructive button and closes the sheet when the token is
        /// cancelled.
        /// </summary>
        public Task<string> ActionSheetAsync(string title, string cancel, string destructive, CancellationToken? cancelToken = null, params string[] buttons)
        {
            Write("ActionSheet", title, string.Join(" | ", buttons ?? new string[0]));
            string answer;
            lock (ActionSheetAnswers)
                answer = ActionSheetAnswers.Count > 0 ? ActionSheetAnswers.Dequeue()
                    : buttons != null && buttons.Length > 0 ? buttons[0] : cancel;
            Console.WriteLine("  -> " + answer);
            return Task.FromResult(answer);
        }

        public void Toast(string message)
        {
            Write("Toast", null, message);
        }

        public IProgressDialog Loading(string title = null, bool show = true)
        {
            var dialog = new ProgressDialog(this) { Title = title };
            if (show)
                dialog.Show();
            return dialog;
        }

        class ProgressDialog : IProgressDialog
        {
            readonly ConsoleUserDialogs owner;
            string title;

            public ProgressDialog(ConsoleUserDialogs owner)
            {
                this.owner = owner;
            }

            public bool IsShowing { get; private set; }

            public string Title
            {
                get { return title; }
                set
                {
                    title = value;
                    if (IsShowing)
                        owner.Write("Loading", null, value);
                }
            }

            public void Show()
            {
                if (IsShowing)
                    return;
                IsShowing = true;
                owner.LoadingShowing++;
                owner.Write("Loading", null, title);
            }

            public void Hide()
            {
                if (IsShowing)
                    owner.LoadingShowing--;
                IsShowing = false;
            }

            public void Dispose()
            {
                Hide();
            }
        }
    }
}
