// Stands in for the Android phone that ran the app: starts App on the headless platform, keeps the
// page on top appearing, answers alerts and action sheets, delivers pushes and Facebook answers,
// closes and reopens it, and takes a person's commands (standard input) or a test's (in-process),
// one line each. It is set to Portuguese (Brazil), as the app's users' phones are.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Prism.Common;
using Prism.Events;
using Prism.Ioc;
using VelraTor.Consumidor;
using VelraTor.Consumidor.Events;
using VelraTor.Controls;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace VelraTor.Device
{
    public sealed class Phone
    {
        public const string Commands = "tap TEXT | type NAME TEXT | search NAME | scroll [NAME] | refresh [NAME] | back | " +
            "choose TEXT | screen | push key=value ... | facebook ID EMAIL|- FIRST LAST [PHOTO_URL] | facebook-error TEXT | " +
            "restart [notification] | resume | quit";

        // How long the app must do nothing (no main-thread work, no HTTP request) to count as quiet.
        public static TimeSpan Quiet = TimeSpan.FromMilliseconds(300);

        private static readonly object Gate = new object();
        private static MainThread _main;
        private static TextWriter _stdout;
        private readonly List<string> _log = new List<string>();
        private readonly List<Exception> _errors = new List<Exception>();
        private readonly bool _echo;
        private string _choice;
        private Page _top;
        private bool _gone;

        private Phone(bool echo) { _echo = echo; }

        // The phone started last.
        public static Phone Current { get; private set; }

        public App App { get; private set; }

        // The app quit: back on its first page, Application.Quit or `quit`.
        public bool HasQuit { get; private set; }

        // In order: alerts, action sheets, opened URIs, errors and every line written to standard output (shares).
        public IReadOnlyList<string> Log { get { lock (_log) return _log.ToList(); } }

        // Exceptions thrown on the main thread that the app did not catch.
        public IReadOnlyList<Exception> Errors { get { lock (_errors) return _errors.ToList(); } }

        // The page on top (PageUtilities.GetCurrentPage of MainPage).
        public Page Top => OnMain(() => Application.Current?.MainPage is Page main ? PageUtilities.GetCurrentPage(main) : null);

        // Starts the app afresh: Config.API_URL = apiUrl (when given), an empty settings store, then
        // Launch; returns once the app is quiet. echo prints to standard output.
        public static Phone Start(string apiUrl, Action beforeApp = null, bool echo = false)
        {
            lock (Gate) if (_main == null) Boot();
            var phone = new Phone(echo);
            _main.Invoke(() =>
            {
                if (Current is Phone old)
                {
                    old._gone = true;
                    try { old._top?.SendDisappearing(); } catch (Exception e) { old.Error(e); }
                }
                Current = phone;
                SettingsManager.ClearForLogout();
                if (!string.IsNullOrEmpty(apiUrl)) Config.API_URL = apiUrl;
                phone.Launch(false, beforeApp);
                return 0;
            });
            phone.WaitQuiet();
            phone.Print(phone.Screen());
            return phone;
        }

        // Opens the app as at every launch: the push token stored, App's static hooks cleared,
        // NotificationOpened (opened from a tapped push), beforeApp (e.g. to store an access token), new App, SendStart.
        private void Launch(bool notification, Action beforeApp)
        {
            Application.ClearCurrent();
            App.NotificationOpened = notification;
            App.PostSuccessFacebookAction = null;
            App.PostErrorFacebookAction = null;
            SettingsManager.Set(SettingsKey.PushToken, "phone-push-token"); // the platform's push registration
            beforeApp?.Invoke();
            HasQuit = false;
            App = new App(new PhoneInitializer());
            App.SendStart();
        }

        // The app closed (sleeping, its page gone) and opened again over the same settings, as Android keeps them.
        private void Restart(bool notification)
        {
            try { _top?.SendDisappearing(); } catch (Exception e) { Error(e); }
            _top = null;
            App.SendSleep();
            Launch(notification, null);
        }

        private static void Boot()
        {
            var brasil = CultureInfo.GetCultureInfo("pt-BR"); // the app's users' phones: "R$ 4,00", "1,5K"
            CultureInfo.DefaultThreadCurrentCulture = CultureInfo.DefaultThreadCurrentUICulture = brasil;
            CultureInfo.CurrentCulture = CultureInfo.CurrentUICulture = brasil;
            _stdout = Console.Out;
            Console.SetOut(new LogWriter(_stdout));
            HttpWatch.Install();
            _main = new MainThread { OnError = e => Current?.Error(e), AfterEach = () => Current?.CheckTop() };
            Xamarin.Forms.Device.PlatformServices = new PlatformServices(_main, s => Current?.Event(s), () => Current?.QuitNow());
            Xamarin.Forms.Device.SetIdiom(TargetIdiom.Phone);
            Xamarin.Forms.Device.SetFlags(Array.Empty<string>());
            Xamarin.Forms.Device.Info = new PhoneInfo();
            DependencyService.RegisterSingleton<ISystemResourcesProvider>(new SystemResources());
            DependencyService.RegisterSingleton<IBaseUrl>(new BaseUrl());
            MessagingCenter.Subscribe<Page, AlertArguments>(Gate, Page.AlertSignalName, (_, a) => Current?.Alert(a));
            MessagingCenter.Subscribe<Page, ActionSheetArguments>(Gate, Page.ActionSheetSignalName, (_, a) => Current?.Sheet(a));
        }

        public T OnMain<T>(Func<T> func) => _main.Invoke(func);

        public void OnMain(Action action) => _main.Invoke(() => { action(); return 0; });

        // Waits until the app is quiet (Quiet), at most cap (10 s by default); false if it never was.
        public bool WaitQuiet(TimeSpan? cap = null)
        {
            if (_main.IsCurrent) throw new InvalidOperationException("WaitQuiet can't run on the main thread");
            var end = DateTime.UtcNow + (cap ?? TimeSpan.FromSeconds(10));
            for (; DateTime.UtcNow < end; Thread.Sleep(20))
                if (_main.Idle && _main.SinceActive >= Quiet) return true;
            return false;
        }

        // Waits until condition (run on the main thread) holds; false when timeout (10 s by default) passes first.
        public bool WaitUntil(Func<bool> condition, TimeSpan? timeout = null)
        {
            var end = DateTime.UtcNow + (timeout ?? TimeSpan.FromSeconds(10));
            for (; !OnMain(condition); Thread.Sleep(50))
                if (DateTime.UtcNow >= end) return false;
            return true;
        }

        // The screen as text: page type and title, texts, entries, buttons, list rows, toolbar.
        public string Screen() => OnMain(() => Read().ToString());

        private Screen Read()
        {
            var main = Application.Current?.MainPage;
            return new Screen(main == null ? null : PageUtilities.GetCurrentPage(main), main?.Navigation.ModalStack.Count > 0);
        }

        // Runs one command line (see Commands), waits until the app is quiet and returns the screen
        // (printed too when echoing). Throws InvalidOperationException when nothing on the screen fits.
        public string Do(string line)
        {
            var words = line.Trim().Split(' ', 2);
            var cmd = words[0];
            var rest = words.Length > 1 ? words[1].Trim() : "";
            switch (cmd)
            {
                case "screen": break;
                case "quit": QuitNow(); return "";
                case "choose": _choice = rest; break;
                case "tap": // as a person, waits a while (5 s) for it to show
                    WaitUntil(() => Read().FindTap(rest) != null, TimeSpan.FromSeconds(5));
                    OnMain(() => (Read().FindTap(rest) ?? throw Miss($"nothing on the screen shows \"{rest}\""))());
                    break;
                case "type":
                    var quoted = rest.StartsWith("\"") && rest.IndexOf('"', 1) > 0;
                    var name = quoted ? rest.Substring(1, rest.IndexOf('"', 1) - 1) : rest.Split(' ')[0];
                    var text = rest.Substring(Math.Min(rest.Length, name.Length + (quoted ? 2 : 0))).Trim();
                    OnMain(() => Device.Screen.Type(Read().FindInput(name) ?? throw Miss($"no entry named \"{name}\""), text));
                    break;
                case "search":
                    OnMain(() => (Read().FindInput(rest) as SearchBar ?? throw Miss($"no search bar named \"{rest}\"")).OnSearchButtonPressed());
                    break;
                case "scroll":
                case "refresh":
                    OnMain(() =>
                    {
                        var list = Read().FindList(rest.Length == 0 ? null : rest) ?? throw Miss($"no list named \"{rest}\"");
                        ITemplatedItemsList<Cell> cells = list.TemplatedItems;
                        if (cmd == "refresh") ((IListViewController)list).SendRefreshing(); // pulled down
                        else if (cells.Count > 0) list.SendCellAppearing(cells[cells.Count - 1]); // reached the end
                    });
                    break;
                case "back": OnMain(Back); break;
                case "push":
                    var data = rest.Split(' ', StringSplitOptions.RemoveEmptyEntries).Select(p => p.Split('=', 2))
                        .ToDictionary(p => p[0], p => p.Length > 1 ? p[1] : "");
                    // The push receiver ran off the main thread.
                    Task.Run(() => App.Container.Resolve<IEventAggregator>().GetEvent<NewUserNotification>().Publish(data)).Wait();
                    break;
                case "facebook":
                    var f = rest.Split(' ', StringSplitOptions.RemoveEmptyEntries).Append(null).ToArray();
                    if (f.Length < 5) throw Miss("usage: facebook ID EMAIL|- FIRST LAST [PHOTO_URL]");
                    var fb = new FbData { Id = f[0], Email = f[1] == "-" ? null : f[1], FirstName = f[2], LastName = f[3], ProfileUrl = f[4], Token = "facebook-token" };
                    OnMain(() => (App.PostSuccessFacebookAction ?? throw Miss("the app waits for no Facebook sign-in"))(fb));
                    break;
                case "restart":
                    if (rest != "" && rest != "notification") throw Miss("usage: restart [notification]");
                    OnMain(() => Restart(rest == "notification"));
                    break;
                case "resume": // to the background and back
                    OnMain(() => { App.SendSleep(); App.SendResume(); });
                    break;
                case "facebook-error":
                    OnMain(() => (App.PostErrorFacebookAction ?? throw Miss("the app waits for no Facebook sign-in"))(rest));
                    break;
                default: throw Miss($"unknown command \"{cmd}\"; commands: {Commands}");
            }
            WaitQuiet();
            var screen = Screen();
            Print(screen);
            return screen;
        }

        // What a command could not reach; a test also gets the screen it looked at.
        private InvalidOperationException Miss(string message) =>
            new InvalidOperationException(_echo ? message : message + Environment.NewLine + OnMain(() => Read().ToString()));

        // The hardware back button, as the Android platform and its drawer handled it.
        private void Back()
        {
            var main = Application.Current?.MainPage;
            if (main == null) return;
            var modals = main.Navigation.ModalStack;
            Element drawer = modals.Count > 0 ? null : PageUtilities.GetCurrentPage(main);
            while (drawer != null && !(drawer is FlyoutPage)) drawer = drawer.Parent;
            if (drawer is FlyoutPage open && open.IsPresented) open.IsPresented = false;
            else if (modals.Count > 0)
            {
                if (!modals[modals.Count - 1].SendBackButtonPressed())
                    main.Navigation.PopModalAsync().ContinueWith(t => Error(t.Exception.GetBaseException()), TaskContinuationOptions.OnlyOnFaulted);
            }
            else if (!main.SendBackButtonPressed()) QuitNow();
        }

        // After each main-thread action: when the page on top changed, the old one disappears and the new one appears.
        private void CheckTop()
        {
            var main = Application.Current?.MainPage;
            var top = _gone || main == null ? _top : PageUtilities.GetCurrentPage(main);
            if (top == _top) return;
            var old = _top;
            _top = top;
            old?.SendDisappearing();
            if (top == null) return;
            for (Element e = top; e != null; e = e.Parent)
                if (e is Page p)
                {
                    p.IsPlatformEnabled = true; // a renderer exists: Xamarin.Forms stops holding its alerts
                    if (p is FlyoutPage fp) fp.Flyout.IsPlatformEnabled = true;
                }
            top.SendAppearing();
        }

        private void Alert(AlertArguments a)
        {
            Event($"alert \"{a.Title}\": {a.Message} [{a.Cancel}]");
            a.SetResult(false);
        }

        private void Sheet(ActionSheetArguments a)
        {
            var options = a.Buttons.Append(a.Destruction).Append(a.Cancel).Where(b => b != null).ToList();
            var answer = options.FirstOrDefault(o => string.Equals(o, _choice?.Trim(), StringComparison.OrdinalIgnoreCase)) ?? a.Cancel;
            _choice = null;
            Event($"sheet \"{a.Title}\": {string.Join(" | ", options)} -> {answer}");
            a.SetResult(answer);
        }

        private void QuitNow()
        {
            if (!HasQuit) Event("quit");
            HasQuit = true;
        }

        private void Error(Exception e)
        {
            lock (_errors) _errors.Add(e);
            Event($"error {e.GetType().Name}: {e.Message}");
            if (_echo) Console.Error.WriteLine(e);
        }

        private void Event(string line)
        {
            lock (_log) _log.Add(line);
            if (_echo) _stdout.WriteLine("* " + line);
        }

        private void Print(string screen)
        {
            if (_echo) _stdout.WriteLine(screen + Environment.NewLine);
        }

        // Standard output goes on to the terminal, and each line into the current phone's log.
        private sealed class LogWriter : TextWriter
        {
            private readonly TextWriter _inner;
            private readonly StringBuilder _line = new StringBuilder();
            public LogWriter(TextWriter inner) { _inner = inner; }
            public override Encoding Encoding => _inner.Encoding;
            public override void Flush() => _inner.Flush();

            public override void Write(char value)
            {
                _inner.Write(value);
                lock (_line)
                {
                    if (value != '\n') { _line.Append(value); return; }
                    if (Current is Phone phone) lock (phone._log) phone._log.Add(_line.ToString().TrimEnd('\r'));
                    _line.Clear();
                }
            }
        }
    }
}
