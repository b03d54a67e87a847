using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text;
using System.Windows.Input;
using LorroTix.Helper;
using LorroTix.Host;
using LorroTix.Platform;
using LorroTix.ViewModels;
using LorroTix.Views;
using Newtonsoft.Json.Linq;
using Xamarin.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace LorroTix.Tests
{
    /// <summary>
    /// Starts the stand-in server once for the run, on a free port of 127.0.0.1, and the app through
    /// the host's start code, in a data folder of its own; then drives it as a user would: through the
    /// page shown and its view model, running the main-thread queue until the app gets there.
    /// </summary>
    public static class AppSession
    {
        static readonly Lazy<string> server = new Lazy<string>(StartServer);
        static readonly HttpClient http = new HttpClient();

        public static string Server => server.Value;

        public static App Start()
        {
            var folder = Path.Combine(Path.GetTempPath(), "lorrotix-tests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            // The earlier test's pages and view models go, and with them their MessagingCenter
            // subscriptions, which it holds weakly.
            Application.Current = null;
            GC.Collect();
            GC.WaitForPendingFinalizers();
            // On a phone each start is a new process: the sync's static busy flag starts clear even
            // if the earlier test's app was left in the middle of a sync,
            typeof(LorroTix.SQLLIteDB.SQLLiteHelper).GetField("instanceLock", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, false);
            // the amount fields round to no decimals until a company is made active,
            LorroTix.Converters.DecimalConverter.Decimals = 0;
            // the dialogs it shows are its own, and no page of the earlier app still listens for messages.
            Acr.UserDialogs.UserDialogs.Instance = new Acr.UserDialogs.ConsoleUserDialogs();
            typeof(MessagingCenter).GetMethod("ClearSubscribers", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).Invoke(null, null);
            return AppStart.Start(Server, folder);
        }

        public static Page Shown => AppStart.VisiblePage(Application.Current.MainPage);

        /// <summary>Runs the app until it shows a page of type TPage, and returns it.</summary>
        public static TPage WaitFor<TPage>(int seconds = 30) where TPage : Page
        {
            Assert.True(PlatformServices.RunUntil(() => Shown is TPage, TimeSpan.FromSeconds(seconds)),
                "expected " + typeof(TPage).Name + ", shown: " + Shown?.GetType().Name);
            return (TPage)Shown;
        }

        /// <summary>Runs the app until done() holds.</summary>
        public static void RunUntil(Func<bool> done, int seconds = 30)
        {
            Assert.True(PlatformServices.RunUntil(done, TimeSpan.FromSeconds(seconds)), "the app did not get there");
        }

        /// <summary>Taps a command of the shown page's view model, as the page's button would.</summary>
        public static void Tap(ICommand command, object parameter = null)
        {
            Assert.True(command.CanExecute(parameter));
            command.Execute(parameter);
        }

        /// <summary>An account on the server, made as the sign-up page makes it.</summary>
        public static (string Email, string Password) Account()
        {
            var email = "user" + Guid.NewGuid().ToString("N").Substring(0, 8) + "@test.example";
            Send("POST", "api/auth/Register", "{\"Email\":\"" + email + "\",\"Password\":\"Secret#1\",\"FullName\":\"Test User\"}", "");
            return (email, "Secret#1");
        }

        /// <summary>The token the server gives this account.</summary>
        public static string Token((string Email, string Password) account) =>
            JObject.Parse(Send("POST", "api/auth/Login", "{\"Email\":\"" + account.Email + "\",\"Password\":\"" + account.Password + "\"}", ""))["Token"].ToString();

        /// <summary>
        /// An account with a company of its own, made on the server as the sign-up and company pages
        /// make them; then the app started and signed in with it, up to the dashboard.
        /// </summary>
        public static MainView SignIn()
        {
            var account = Account();
            Send("POST", "api/companies", "{\"Name\":\"Test Company\",\"CountryId\":1,\"CurrencyId\":1,\"Email\":\"" + account.Email + "\"}", Token(account));
            Start();
            SignIn(WaitFor<LoginView>(), account.Email, account.Password);
            WaitFor<DashboardView>();
            return (MainView)Application.Current.MainPage;
        }

        /// <summary>Taps the side-menu entry with this text (opening its group first), and waits for its page.</summary>
        public static TPage Open<TPage>(string menuText) where TPage : Page
        {
            var group = ((MainViewModel)Application.Current.MainPage.BindingContext).MenuViewModel.AllMenuItems.First(g => g.Parent.MenuText == menuText || g.Any(entry => entry.MenuText == menuText));
            if (group.Parent.MenuText != menuText && !Rows(MenuPage).Any(row => Shows(row.Cell, menuText)))
            {
                TapRow(MenuPage, group.Parent.MenuText);
            }
            TapRow(MenuPage, menuText);
            return WaitFor<TPage>();
        }

        /// <summary>Types the e-mail and password into the login page and presses "Sign In".</summary>
        public static void SignIn(LoginView login, string email, string password)
        {
            Type(login, "Email", email);
            Type(login, "Password", password);
            Press(login, "Sign In");
        }

        /// <summary>Taps the shown label with this text, or the view around it that takes the tap, as the user would.</summary>
        public static void TapText(Element root, string text)
        {
            RunUntil(() => root.Descendants().OfType<Label>().Any(l => l.Text == text && Visible(l)));
            Element view = root.Descendants().OfType<Label>().First(l => l.Text == text && Visible(l));
            while (!((View)view).GestureRecognizers.OfType<TapGestureRecognizer>().Any())
            {
                view = view.Parent;
            }
            foreach (var tap in ((View)view).GestureRecognizers.OfType<TapGestureRecognizer>())
            {
                tap.SendTapped((View)view);
            }
        }

        public static bool Visible(Element e) => e == null || (!(e is VisualElement v) || v.IsVisible) && Visible(e.Parent);

        /// <summary>Taps the row, or group header, that shows this text in the page's shown list (ListView), as the user would.</summary>
        public static void TapRow(Page page, string text)
        {
            RunUntil(() => Rows(page).Any(row => Shows(row.Cell, text)));
            var (list, group, index, cell) = Rows(page).First(row => Shows(row.Cell, text));
            if (index < 0)
            {
                TapText(((ViewCell)cell).View, text);
            }
            else if (list.IsGroupingEnabled)
            {
                list.NotifyRowTapped(group, index, null);
            }
            else
            {
                list.NotifyRowTapped(index, null);
            }
        }

        /// <summary>Taps the row of this item in the shown page's list (SfListView).</summary>
        public static void TapRow(object row) =>
            Shown.Descendants().OfType<Syncfusion.ListView.XForms.SfListView>().First(l => (l.ItemsSource as System.Collections.IList)?.Contains(row) == true).TapItem(row);

        /// <summary>The cells of the page's shown lists: each group's header (index -1), then its rows.</summary>
        static IEnumerable<(ListView List, int Group, int Index, Cell Cell)> Rows(Page page) =>
            page.Descendants().OfType<ListView>().Where(Visible).SelectMany(list =>
            {
                ITemplatedItemsList<Cell> items = list.TemplatedItems;
                var groups = list.IsGroupingEnabled ? Enumerable.Range(0, items.Count).Select(items.GetGroup) : new[] { items };
                return groups.SelectMany((group, g) => group.Select((cell, i) => (list, g, i, cell)).Prepend((list, g, -1, group.HeaderContent)));
            });

        static bool Shows(Cell cell, string text) => cell is ViewCell row && row.View.Descendants().OfType<Label>().Any(l => l.Text == text);

        /// <summary>The side menu's page.</summary>
        public static MenuView MenuPage => (MenuView)((NavigationPage)((MainView)Application.Current.MainPage).Master).RootPage;

        public static Acr.UserDialogs.ConsoleUserDialogs Dialogs => (Acr.UserDialogs.ConsoleUserDialogs)Acr.UserDialogs.UserDialogs.Instance;

        /// <summary>Runs the app until it shows this toast after its first `from` messages.</summary>
        public static void WaitForToast(int from, string text) => RunUntil(() => Dialogs.Messages.Skip(from).Contains("Toast: " + text));

        /// <summary>Taps the page's toolbar item with this text, as the user picks it from the menu.</summary>
        public static void Menu(Page page, string text)
        {
            // Shown items are put back on the toolbar on the main thread's next turn.
            RunUntil(() => page.ToolbarItems.Any(t => t.Text == text));
            var item = page.ToolbarItems.Single(t => t.Text == text);
            Tap(item.Command, item.CommandParameter);
        }

        /// <summary>Taps the page's button (Button or SfButton) with this text, once it is shown and enabled.</summary>
        public static void Press(Element page, string text)
        {
            RunUntil(() => page.Descendants().Any(e => Caption(e) == text));
            var button = page.Descendants().First(e => Caption(e) == text);
            if (button is Button plain)
            {
                ((IButtonController)plain).SendClicked();
            }
            else
            {
                ((Syncfusion.XForms.Buttons.SfButton)button).SendClicked();
            }
        }

        static string Caption(Element e) =>
            e is VisualElement { IsEnabled: true } && Visible(e) ? (e as Button)?.Text ?? (e as Syncfusion.XForms.Buttons.SfButton)?.Text : null;

        /// <summary>
        /// Taps the entry with this text in the drop-down of the page's combo box that lists it, or types
        /// the text into the auto-complete box whose source holds it and taps its suggestion.
        /// </summary>
        public static void Choose(Element page, string text)
        {
            RunUntil(() => Entries(page, text).Any() || Boxes(page, text).Any());
            if (!Entries(page, text).Any())
            {
                Boxes(page, text).First().Text = text;
            }
            var entry = Entries(page, text).First();
            entry.GestureRecognizers.OfType<TapGestureRecognizer>().Single().SendTapped(entry);
        }

        static IEnumerable<View> Entries(Element page, string text) =>
            page.Descendants().OfType<Label>().Where(l => l.Text == text && InDropDown(l)).Select(Tappable).Where(v => v != null);

        /// <summary>The drop-down's label itself, or the row of the box's item template that holds it, whichever takes the tap.</summary>
        static View Tappable(Element e) =>
            e is View v && v.GestureRecognizers.OfType<TapGestureRecognizer>().Any() ? v : e.Parent is View row && !(row is Syncfusion.XForms.ComboBox.SfComboBox || row is Syncfusion.SfAutoComplete.XForms.SfAutoComplete) ? Tappable(row) : null;

        static IEnumerable<Syncfusion.SfAutoComplete.XForms.SfAutoComplete> Boxes(Element page, string text) =>
            page.Descendants().OfType<Syncfusion.SfAutoComplete.XForms.SfAutoComplete>().Where(b => b.IsEnabled
                && ((b.DataSource ?? b.ItemsSource) as System.Collections.IEnumerable)?.Cast<object>().Any(i =>
                    (string.IsNullOrEmpty(b.DisplayMemberPath) ? i : i.GetType().GetProperty(b.DisplayMemberPath)?.GetValue(i))?.ToString() == text) == true);

        static bool InDropDown(Element e) =>
            e != null && (e is Syncfusion.XForms.ComboBox.SfComboBox || e is Syncfusion.SfAutoComplete.XForms.SfAutoComplete || InDropDown(e.Parent));

        /// <summary>
        /// Taps the page's "Upload Attachment" button and answers its action sheet with "Upload Photo":
        /// the phone gives a new photo, whose file name is returned.
        /// </summary>
        public static string UploadPhoto(Page page, string button = "Upload Attachment")
        {
            var photo = Path.Combine(Path.GetTempPath(), "photo-" + Guid.NewGuid().ToString("N") + ".png");
            File.WriteAllBytes(photo, new byte[] { 1, 2, 3 });
            ((Plugin.Media.FileMedia)Plugin.Media.CrossMedia.Current).PhotoPath = photo;
            PlatformServices.ActionSheetAnswers.Enqueue("Upload Photo");
            Press(page, button);
            return Path.GetFileName(photo);
        }

        /// <summary>Taps the attachment row's options button and answers "Download" (until its toast), then taps it again and answers "Delete".</summary>
        public static void DownloadThenDelete(Syncfusion.ListView.XForms.SfListView attachments)
        {
            var options = attachments.Descendants().OfType<Syncfusion.XForms.Buttons.SfButton>().Single();
            var from = Dialogs.Messages.Count;
            PlatformServices.ActionSheetAnswers.Enqueue("Download");
            options.SendClicked();
            WaitForToast(from, "File downloaded.");
            PlatformServices.ActionSheetAnswers.Enqueue("Delete");
            options.SendClicked();
        }

        /// <summary>Types text into the page's entry captioned hint (or showing it as its placeholder), and leaves it (its Focused, then Unfocused events).</summary>
        public static void Type(Page page, string hint, object text)
        {
            var entry = (Entry)page.Descendants().OfType<Syncfusion.XForms.TextInputLayout.SfTextInputLayout>().First(l => l.Hint == hint || (l.InputView as Entry)?.Placeholder == hint).InputView;
            entry.SetValue(VisualElement.IsFocusedPropertyKey, true);
            entry.Text = text.ToString();
            entry.SetValue(VisualElement.IsFocusedPropertyKey, false);
        }

        /// <summary>Swipes the page's line at index to the left, taps the delete its swipe view shows and waits until the line is gone (unless kept).</summary>
        public static void RemoveLine(Page page, System.Collections.IList lines, int index, bool kept = false)
        {
            var list = page.Descendants().OfType<Syncfusion.ListView.XForms.SfListView>().First(l => l.ItemsSource == lines);
            var count = lines.Count;
            list.SwipeItem(lines[index], -200);
            // The delete: a button, else a tap bound to a command, else a tap handled in code.
            var delete = new[] { list.SwipeView }.Concat(list.SwipeView.Descendants()).OfType<View>()
                .Where(v => v is Syncfusion.XForms.Buttons.SfButton || v.GestureRecognizers.OfType<TapGestureRecognizer>().Any())
                .OrderBy(v => v is Syncfusion.XForms.Buttons.SfButton || v.GestureRecognizers.OfType<TapGestureRecognizer>().Any(t => t.Command != null) ? 0 : 1).First();
            if (delete is Syncfusion.XForms.Buttons.SfButton button)
            {
                button.SendClicked();
            }
            foreach (var tap in delete.GestureRecognizers.OfType<TapGestureRecognizer>())
            {
                tap.SendTapped(delete);
            }
            RunUntil(() => kept || lines.Count == count - 1);
        }

        /// <summary>A port of 127.0.0.1 that nothing listens on.</summary>
        public static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        /// <summary>Points the app at this server address, by default one that answers nothing, as when the phone loses its server; returns the address it had.</summary>
        public static string PointServerAt(string address = null)
        {
            var settings = new SettingsService();
            var had = settings.ServerAddressSetting;
            settings.ServerAddressSetting = address ?? "http://127.0.0.1:" + FreePort() + "/";
            return had;
        }

        /// <summary>Pulls what the server has into the app, as the Sync page's "Sync all" does.</summary>
        public static void Sync()
        {
            var page = Open<LorroTix.Views.Sync.SyncView>("Sync");
            var from = Dialogs.Messages.Count;
            Menu(page, "Sync all");
            WaitForToast(from, "Synchronization Completed");
        }

        /// <summary>Sends a request to the server as the app's signed-in user (or with the token given, "" for none); returns the answer.</summary>
        public static string Send(string method, string path, string json, string token = null)
        {
            var request = new HttpRequestMessage(new HttpMethod(method), Server + path);
            if (json != null)
            {
                request.Content = new StringContent(json, Encoding.UTF8, "application/json");
            }
            request.Headers.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", token ?? new SettingsService().JWTTokenSetting);
            var answer = http.SendAsync(request).Result;
            Assert.True(answer.IsSuccessStatusCode, path + ": " + answer.StatusCode);
            return answer.Content.ReadAsStringAsync().Result;
        }

        /// <summary>
        /// Sends a request to the server as the signed-in app would, to the company's branch routes
        /// (~cb) or, with company: true, its company routes (~c); what other pages or the web app make.
        /// </summary>
        public static JObject Send(HttpMethod method, string route, object body = null, bool company = false)
        {
            var settings = new SettingsService();
            var text = Send(method.Method, "api/" + settings.ActiveCompanySetting + (company ? "" : "/" + settings.BranchIdSetting) + "/" + route, body == null ? null : JObject.FromObject(body).ToString());
            return text.StartsWith("{") ? JObject.Parse(text) : null;
        }

        public static JObject Post(string route, object body, bool company = false) => Send(HttpMethod.Post, route, body, company);

        static string StartServer()
        {
            var root = AppContext.BaseDirectory;
            while (!File.Exists(Path.Combine(root, "LorroTix.sln")))
            {
                root = Path.GetDirectoryName(root.TrimEnd(Path.DirectorySeparatorChar));
            }
            var configuration = AppContext.BaseDirectory.Contains(Path.DirectorySeparatorChar + "Release" + Path.DirectorySeparatorChar) ? "Release" : "Debug";
            var dll = Path.Combine(root, "stubs", "Server", "bin", configuration, "net10.0", "LorroTix.Server.dll");
            var port = FreePort();
            var address = "http://127.0.0.1:" + port;
            var process = Process.Start(new ProcessStartInfo("dotnet", "\"" + dll + "\" --urls " + address) { RedirectStandardOutput = true, UseShellExecute = false });
            // The server logs every request: its output is read (and dropped) so that a full pipe never stops it.
            process.BeginOutputReadLine();
            AppDomain.CurrentDomain.ProcessExit += (s, e) => process.Kill();
            var until = DateTime.UtcNow.AddSeconds(30);
            while (true)
            {
                try
                {
                    using (var client = new TcpClient("127.0.0.1", port))
                    {
                        return address + "/";
                    }
                }
                catch (SocketException) when (DateTime.UtcNow < until)
                {
                    System.Threading.Thread.Sleep(100);
                }
            }
        }
    }
}
