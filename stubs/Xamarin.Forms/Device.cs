// Stand-in for Xamarin.Forms: the Device class and the console device that plays the phone
// (one main loop, a 360 x 640 screen printed as text, typed taps).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Xamarin.Forms
{
    public static class Device
    {
        public const string iOS = "iOS";
        public const string Android = "Android";

        public static string RuntimePlatform
        {
            // This is always Android here, whatever the host runs on. Xamarin.Forms reports the
            // platform that is actually running.
            get { return Android; }
        }

        public static void BeginInvokeOnMainThread(Action action)
        {
            // The action is queued on the console main loop, not handed to a platform UI thread.
            // It runs only while that loop is drained after startup or after a typed command.
            ConsoleDevice.Loop.Post(state => action(), null);
        }

        public static void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            // Callbacks run on the console main loop. Each live timer counts as pending work,
            // which keeps the loop draining until the callback returns false, an alert is waiting,
            // or RunUntilIdle's 60-second limit passes.
            ConsoleDevice.Loop.StartTimer(interval, callback);
        }

        public static double GetNamedSize(NamedSize size, Type targetElementType)
        {
            switch (size)
            {
            case NamedSize.Micro:
                return 10;
            case NamedSize.Medium:
                return 17;
            case NamedSize.Large:
                return 22;
            }
            return 14;
        }

        public static void OpenUri(Uri uri)
        {
            // This only records the URI, which the next screen print lists once as "Opened".
            // Xamarin.Forms hands the URI to the system to open.
            ConsoleDevice.Opened.Add(uri.ToString());
        }

        internal static void Invalidate()
        {
            ConsoleDevice.IsDirty = true;
        }
    }

    sealed class MainLoop : SynchronizationContext
    {
        readonly Queue<Action> m_queue = new Queue<Action>();
        readonly HashSet<Timer> m_timers = new HashSet<Timer>();
        int m_pending;

        public override void Post(SendOrPostCallback d, object state)
        {
            lock (m_queue)
            {
                m_queue.Enqueue(() => d(state));
                Monitor.PulseAll(m_queue);
            }
        }

        public override void OperationStarted()
        {
            Interlocked.Increment(ref m_pending);
        }

        public override void OperationCompleted()
        {
            Interlocked.Decrement(ref m_pending);
            lock (m_queue)
                Monitor.PulseAll(m_queue);
        }

        public override SynchronizationContext CreateCopy()
        {
            return this;
        }

        public void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            OperationStarted();
            Timer timer = null;
            timer = new Timer(state => Post(s =>
            {
                if (callback())
                    timer.Change(interval, Timeout.InfiniteTimeSpan);
                else
                {
                    lock (m_timers)
                        m_timers.Remove(timer);
                    timer.Dispose();
                    OperationCompleted();
                }
            }, null), null, Timeout.InfiniteTimeSpan, Timeout.InfiniteTimeSpan);
            lock (m_timers)
                m_timers.Add(timer);
            timer.Change(interval, Timeout.InfiniteTimeSpan);
        }

        public void RunUntilIdle(Func<bool> waiting)
        {
            var deadline = DateTime.UtcNow.AddSeconds(60);
            while (DateTime.UtcNow < deadline)
            {
                Action work = null;
                lock (m_queue)
                {
                    if (m_queue.Count > 0)
                        work = m_queue.Dequeue();
                    else if (!ConsoleDevice.IsDirty && (Volatile.Read(ref m_pending) <= 0 || waiting()))
                        return;
                    else if (!ConsoleDevice.IsDirty)
                        Monitor.Wait(m_queue, 50);
                }
                work?.Invoke();
                ConsoleDevice.LayoutNow();
            }
        }
    }

    public static class ConsoleDevice
    {
        sealed class PendingAlert
        {
            public string Title;
            public string Message;
            public string Accept;
            public string Cancel;
            public readonly TaskCompletionSource<bool> Answer = new TaskCompletionSource<bool>();
        }

        static readonly List<PendingAlert> s_alerts = new List<PendingAlert>();
        static TextWriter s_output;

        internal static readonly MainLoop Loop = new MainLoop();
        internal static readonly List<string> Opened = new List<string>();
        internal static bool IsDirty;

        static Page Root
        {
            get { return Application.Current?.MainPage; }
        }

        public static void Run(Func<Application> createApp, TextReader input, TextWriter output)
        {
            s_output = output;
            SynchronizationContext.SetSynchronizationContext(Loop);
            Loop.Post(state =>
            {
                var app = createApp();
                LayoutNow();
                app.SendStart();
                app.MainPage.SendAppearing();
            }, null);
            Settle();
            string line;
            while ((line = input.ReadLine()) != null && line.Trim() != "quit")
            {
                output.WriteLine("> " + line);
                Loop.Post(state => Execute(line), null);
                Settle();
            }
        }

        /// <summary>
        /// This stands in for a shown dialog. The task completes only when a typed tap names the
        /// Accept button (true) or the Cancel button (false), and only the first pending alert is
        /// printed.
        /// </summary>
        internal static Task<bool> Alert(string title, string message, string accept, string cancel)
        {
            var alert = new PendingAlert { Title = title, Message = message, Accept = accept, Cancel = cancel };
            s_alerts.Add(alert);
            return alert.Answer.Task;
        }

        internal static void LayoutNow()
        {
            for (var pass = 0; Root != null && IsDirty && pass < 20; pass++)
            {
                IsDirty = false;
                Root.Arrange(new Rectangle(0, 0, 360, 640));
            }
            IsDirty = false;
        }

        static void Settle()
        {
            Loop.RunUntilIdle(() => s_alerts.Count > 0);
            s_output.WriteLine("---- " + Root?.Shown.Title);
            if (Root?.Shown is TabbedPage tabs)
                s_output.WriteLine("Tabs: " + string.Join(" ", tabs.Children.Select(tab => tab == tabs.CurrentPage ? "[" + tab.Title + "]" : tab.Title)));
            foreach (var element in Walk(Root?.Shown, 0))
            {
                var line = new string(' ', element.Value * 2) + element.Key.GetType().Name;
                if (element.Key.XName != null)
                    line += " (" + element.Key.XName + ")";
                if (element.Key.Parent is Grid)
                    line += " [" + Grid.GetRow(element.Key) + "," + Grid.GetColumn(element.Key) + "]";
                var text = Describe(element.Key);
                s_output.WriteLine(string.IsNullOrEmpty(text) ? line : line + ": " + text);
            }
            foreach (var alert in s_alerts.Take(1))
                s_output.WriteLine("Alert: " + alert.Title + " | " + alert.Message + " | " + string.Join(" ", new[] { alert.Accept, alert.Cancel }.Where(b => b != null).Select(b => "[" + b + "]")));
            foreach (var uri in Opened)
                s_output.WriteLine("Opened: " + uri);
            Opened.Clear();
            s_output.Flush();
        }

        static IEnumerable<KeyValuePair<VisualElement, int>> Walk(VisualElement element, int depth)
        {
            if (element == null || !element.IsVisible)
                yield break;
            yield return new KeyValuePair<VisualElement, int>(element, depth);
            var children = element is TabbedPage tabs ? new[] { tabs.CurrentPage }
                : element is ListView list ? list.Rows : element.LogicalChildren.OfType<VisualElement>();
            foreach (var child in children.ToList())
            {
                foreach (var item in Walk(child, depth + 1))
                    yield return item;
            }
        }

        static string Describe(VisualElement element)
        {
            switch (element)
            {
            case Label label:
                return label.Text;
            case Button button:
                return button.Text;
            case Entry entry:
                return entry.Text;
            case Picker picker:
                return picker.Titles.ElementAtOrDefault(picker.SelectedIndex) + " [" + string.Join("|", picker.Titles) + "]";
            case Image image:
                var text = image.Source?.Describe();
                if (image.Scale != 1 || image.TranslationX != 0 || image.TranslationY != 0)
                    text += string.Format(CultureInfo.InvariantCulture, " scale {0:0.##} at {1:0.#},{2:0.#}", image.Scale, image.TranslationX, image.TranslationY);
                return text;
            case Page page:
                return page.Title;
            }
            return null;
        }

        static IEnumerable<View> Upwards(Element element)
        {
            for (; element != null; element = element.Parent)
            {
                if (element is View view)
                    yield return view;
            }
        }

        static IEnumerable<T> Gestures<T>(View view)
        {
            return view.GestureRecognizers.OfType<T>();
        }

        static List<string> Split(string line)
        {
            var words = new List<string>();
            var quoted = false;
            var word = string.Empty;
            foreach (var c in line + " ")
            {
                if (c == '"')
                    quoted = !quoted;
                else if (c == ' ' && !quoted)
                {
                    if (word.Length > 0)
                        words.Add(word);
                    word = string.Empty;
                }
                else
                    word += c;
            }
            return words;
        }

        static void Execute(string line)
        {
            var words = Split(line);
            if (words.Count == 0)
                return;
            if (words[0] == "back")
            {
                var navigation = (NavigationPage)Root;
                if (navigation.NavigationStack.Count < 2)
                    s_output.WriteLine("error: nothing to go back to");
                navigation.PopAsync();
                return;
            }
            if (words.Count < 2 || !new[] { "tap", "doubletap", "type", "pick", "pull", "pan", "pinch" }.Contains(words[0]))
            {
                s_output.WriteLine("error: unknown command: " + line);
                return;
            }
            var what = words[1];
            var number = words[0] == "type" ? new List<double>() : words.Skip(2).Select(word => double.TryParse(word, NumberStyles.Float, CultureInfo.InvariantCulture, out var value) ? value : double.NaN).ToList();
            if (number.Count < Array.IndexOf(new[] { "pick", "pan", "pinch" }, words[0]) + 1 || number.Any(double.IsNaN))
            {
                s_output.WriteLine("error: bad arguments: " + line);
                return;
            }
            if (words[0] == "tap" && s_alerts.Count > 0)
            {
                var alert = s_alerts[0];
                if (what != alert.Accept && what != alert.Cancel)
                {
                    s_output.WriteLine("error: the alert has no button " + what);
                    return;
                }
                s_alerts.RemoveAt(0);
                alert.Answer.SetResult(what == alert.Accept);
                return;
            }
            if (words[0] == "tap" && Root.Shown is TabbedPage tabs && tabs.Children.Any(tab => tab.Title == what))
            {
                tabs.CurrentPage = tabs.Children.First(tab => tab.Title == what);
                return;
            }
            var nth = words[0] == "tap" || words[0] == "doubletap" || words[0] == "pull" ? (int)number.DefaultIfEmpty(1).First() : 1;
            var target = Walk(Root.Shown, 0).Select(pair => pair.Key).Where(element => element.XName == what || Describe(element) == what || (element as Image)?.Source?.Describe() == what).ElementAtOrDefault(nth - 1);
            if (target == null || !Act(words[0], target, words, number))
                s_output.WriteLine("error: nothing to " + words[0] + " at " + what);
        }

        static bool Act(string command, VisualElement target, List<string> words, List<double> number)
        {
            var view = target as View;
            switch (command)
            {
            case "tap":
                if (target is Button button)
                {
                    if (button.IsEnabled)
                        button.SendClicked();
                    return true;
                }
                var own = view == null ? null : Gestures<TapGestureRecognizer>(view).FirstOrDefault(tap => tap.NumberOfTapsRequired == 1);
                var cell = Upwards(target).Select(v => v.Parent).OfType<Cell>().FirstOrDefault();
                if (own == null && cell?.Parent is ListView list)
                {
                    if (list.IsEnabled)
                        list.SelectedItem = cell.BindingContext;
                    return true;
                }
                return Gesture<TapGestureRecognizer>(target, tap => tap.NumberOfTapsRequired == 1, (tap, v) => tap.SendTapped(v));
            case "doubletap":
                return Gesture<TapGestureRecognizer>(target, tap => tap.NumberOfTapsRequired == 2, (tap, v) => tap.SendTapped(v));
            case "pan":
                return Gesture<PanGestureRecognizer>(target, pan => true, (pan, v) =>
                {
                    pan.SendPan(v, GestureStatus.Started, 0, 0);
                    pan.SendPan(v, GestureStatus.Running, number[0], number[1]);
                    pan.SendPan(v, GestureStatus.Completed, 0, 0);
                });
            case "pinch":
                return Gesture<PinchGestureRecognizer>(target, pinch => true, (pinch, v) =>
                {
                    var origin = new Point(number[1], number[2]);
                    pinch.SendPinch(v, GestureStatus.Started, 1, origin);
                    pinch.SendPinch(v, GestureStatus.Running, number[0], origin);
                    pinch.SendPinch(v, GestureStatus.Completed, number[0], origin);
                });
            case "type":
                if (!(target is Entry entry))
                    return false;
                var text = string.Join(" ", words.Skip(2));
                entry.Text = text.Length > entry.MaxLength ? text.Substring(0, entry.MaxLength) : text;
                return true;
            case "pick":
                if (!(target is Picker picker))
                    return false;
                picker.SelectedIndex = (int)number[0];
                return true;
            }
            if (!(target is ListView refreshed))
                return false;
            refreshed.SendRefreshing();
            return true;
        }

        static bool Gesture<T>(VisualElement target, Func<T, bool> match, Action<T, View> send)
        {
            foreach (var view in Upwards(target))
            {
                var gesture = Gestures<T>(view).FirstOrDefault(match);
                if (gesture != null)
                {
                    send(gesture, view);
                    return true;
                }
            }
            return false;
        }
    }
}
