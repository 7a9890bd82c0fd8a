// The Android host's part (cannot run here): starts Raldalia as Android would (constructs the app's Application,
// calls OnCreate, launches the [Activity(MainLauncher = true)] activity) and from then on drives the Android
// stand-in: the activity stack, fragments, the UI loop, dialogs and toasts. It reads commands from standard input
// (or --script <file>) and prints the screen after each: screen, tap <view id name> [n], type <view id name> <text>,
// item <list id name> <index>, swipe <view id name> [left|right], drag <list id name> <index> <target id name> [n], slide <view id name> <x> <y>, back, wait <seconds>, answer <text>, background <seconds> (home button, then back to the app), enter <text field id name> (the keyboard's action key), quit. Between commands it keeps pumping the UI loop.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Android.App;
using Android.OS;
using Android.Support.V4.View;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;

namespace Raldalia.Stubs.DroidHost
{
    using Activity = Android.App.Activity;
    using Application = Android.App.Application;

    /// <summary>
    /// The host: <see cref="Start"/> starts the app on the calling thread (which becomes the UI thread),
    /// <see cref="Execute"/> runs one command there and returns the screen that follows.
    /// </summary>
    public sealed class Host
    {
        private readonly List<string> _notes = new List<string>();
        private int _toastsShown;
        private int _intentsShown;

        /// <summary>The app's Application, once started.</summary>
        public Application Application { get; private set; }

        /// <summary>The activities, bottom first.</summary>
        public IReadOnlyList<Activity> Activities => (AndroidHost.Host as ActivityStack)?.Activities ?? Array.Empty<Activity>();

        /// <summary>
        /// The app's Application class: the [Application] subclass of Android.App.Application in Raldalia.Droid
        /// (Raldalia.Droid.MainApplication).
        /// </summary>
        public static Type FindApplicationType()
        {
            Type[] types;
            try
            {
                types = Assembly.Load("Raldalia.Droid").GetTypes();
            }
            catch (ReflectionTypeLoadException e)
            {
                types = e.Types.Where(t => t != null).ToArray();
            }
            var candidates = types.Where(t => typeof(Application).IsAssignableFrom(t) && !t.IsAbstract).ToList();
            return candidates.FirstOrDefault(t => t.GetCustomAttribute<ApplicationAttribute>() != null) ?? candidates.FirstOrDefault()
                ?? throw new InvalidOperationException("Raldalia.Droid holds no Application subclass (is MainApplication in the build?)");
        }

        /// <summary>Starts the app and runs it until the launcher has handed over to the next activity (at most 20 s); returns the screen.</summary>
        public string Start(Type applicationType = null)
        {
            TaskScheduler.UnobservedTaskException += (sender, e) => Report(e.Exception);
            try
            {
                Application = AndroidHost.Start(applicationType ?? FindApplicationType());
            }
            catch (Exception e)
            {
                Report(e);
                return Screen();
            }
            Run(TimeSpan.FromSeconds(20), TimeSpan.MaxValue,
                () => Activities.Count > 0 && Activities.All(a => a.GetType().GetCustomAttribute<ActivityAttribute>()?.MainLauncher != true));
            Run(TimeSpan.FromSeconds(2), TimeSpan.FromMilliseconds(300));
            return Screen();
        }

        /// <summary>Runs one command line; returns the screen after it, or null for quit.</summary>
        public string Execute(string command)
        {
            var words = (command ?? string.Empty).Trim().Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
            string verb = words.Length > 0 ? words[0].ToLowerInvariant() : "screen", rest = words.Length > 1 ? words[1].Trim() : string.Empty;
            try
            {
                switch (verb)
                {
                    case "screen": break;
                    case "tap": Tap(rest); break;
                    case "type": TypeText(rest); break;
                    case "enter": Enter(rest); break;
                    case "item": Item(rest); break;
                    case "swipe": Swipe(rest); break;
                    case "drag": Drag(rest); break;
                    case "slide": Slide(rest); break;
                    case "back": Back(); break;
                    case "wait":
                        Run(TimeSpan.FromSeconds(double.Parse(rest, CultureInfo.InvariantCulture)), TimeSpan.MaxValue);
                        return Screen();
                    case "answer": AndroidHost.Answers.Enqueue(rest); break;
                    case "background":
                        ((ActivityStack)AndroidHost.Host).MoveToBackground();
                        Run(TimeSpan.FromSeconds(double.Parse(rest, CultureInfo.InvariantCulture)), TimeSpan.MaxValue);
                        ((ActivityStack)AndroidHost.Host).MoveToForeground();
                        break;
                    case "quit": return null;
                    default: _notes.Add($"unknown command '{verb}' (screen, tap, type, enter, item, swipe, back, wait, answer, background, quit)"); break;
                }
            }
            catch (Exception e)
            {
                Report(e);
            }
            Run(TimeSpan.FromSeconds(2), TimeSpan.FromMilliseconds(300));
            return Screen();
        }

        /// <summary>
        /// Pumps the UI loop until the condition holds, the loop has been idle for <paramref name="quiet"/>, or
        /// <paramref name="max"/> has passed. Errors thrown by queued work are noted and the loop goes on.
        /// </summary>
        public void Run(TimeSpan max, TimeSpan quiet, Func<bool> until = null)
        {
            var clock = Stopwatch.StartNew();
            var lastWork = TimeSpan.Zero;
            while (true)
            {
                int ran;
                try
                {
                    ran = Looper.MainLooper.Pump();
                }
                catch (Exception e)
                {
                    Report(e);
                    ran = 1;
                }
                if (ran > 0)
                {
                    lastWork = clock.Elapsed;
                }
                if (until?.Invoke() == true || clock.Elapsed >= max || clock.Elapsed - lastWork >= quiet)
                {
                    return;
                }
                Thread.Sleep(5);
            }
        }

        /// <summary>The screen as text (notes and errors since the last screen, other apps opened, dialogs and new toasts first).</summary>
        public string Screen()
        {
            List<Dialog> dialogs;
            List<string> toasts;
            lock (AndroidHost.Dialogs) { dialogs = AndroidHost.Dialogs.ToList(); }
            lock (AndroidHost.Toasts) { toasts = AndroidHost.Toasts.Skip(_toastsShown).ToList(); _toastsShown += toasts.Count; }
            List<string> notes;
            lock (_notes) { notes = _notes.ToList(); _notes.Clear(); }
            lock (AndroidHost.ExternalIntents) { notes.AddRange(AndroidHost.ExternalIntents.Skip(_intentsShown).Select(i => $"opened {i.Action} {i.Data}")); _intentsShown = AndroidHost.ExternalIntents.Count; }
            return ScreenPrinter.Print(Activities, notes, dialogs, toasts);
        }

        private void Tap(string name)
        {
            var dialog = TopDialog();
            if (dialog is AlertDialog alert)
            {
                var button = alert.Buttons.FirstOrDefault(b => string.Equals(b.Key.ToString(), name, StringComparison.OrdinalIgnoreCase)
                    || string.Equals(b.Value, name, StringComparison.OrdinalIgnoreCase));
                if (button.Value != null)
                {
                    alert.Click(button.Key);
                    return;
                }
            }
            // tap <view id name> [n]: the n-th view of that name, from 0, as drag takes it.
            var parts = name.Split(' ');
            var first = parts.Length == 2 && int.TryParse(parts[1], NumberStyles.None, CultureInfo.InvariantCulture, out int nth) ? Nth(parts[0], nth) : FindView(name);
            // As on a phone, a tap on a view that does not listen goes to the nearest parent that does.
            for (var view = first; view != null; view = view.Parent as View)
            {
                if (view.PerformClick())
                {
                    return;
                }
            }
            _notes.Add($"tap {name}: nothing there takes the tap");
        }

        private void TypeText(string rest)
        {
            var parts = rest.Split(' ', 2);
            if (!(FindView(parts[0]) is TextView field))
            {
                _notes.Add($"type {parts[0]}: no such text field on the screen");
                return;
            }
            field.RequestFocus();
            field.Text = parts.Length > 1 ? parts[1] : string.Empty;
        }

        private void Enter(string name)
        {
            if (!(FindView(name) is TextView field))
            {
                _notes.Add($"enter {name}: no such text field on the screen");
            }
            else if (!field.OnEditorAction(Android.Views.InputMethods.ImeAction.Done))
            {
                _notes.Add($"enter {name}: the field takes no action key");
            }
        }

        private void Item(string rest)
        {
            var parts = rest.Split(' ', 2);
            int index = parts.Length > 1 ? int.Parse(parts[1], CultureInfo.InvariantCulture) : 0;
            var list = FindView(parts[0]);
            var item = list is RecyclerView recycler ? recycler.FindViewHolderForAdapterPosition(index)?.ItemView : (list as ViewGroup)?.GetChildAt(index);
            if (list is ViewPager pager)
            {
                pager.CurrentItem = index;
            }
            else if (item == null)
            {
                _notes.Add($"item {rest}: no such list or item on the screen");
            }
            else if (!Wrapped(item).Any(v => v.PerformClick()))
            {
                _notes.Add($"item {rest}: the item takes no tap");
            }
        }

        /// <summary>A finger drawn across the view, to the left (next page) or right: its touch listeners see the Down and Up; a pager they leave it to turns the page.</summary>
        private void Swipe(string rest)
        {
            var parts = rest.Split(' ');
            var view = FindView(parts[0]);
            if (view == null)
            {
                _notes.Add($"swipe {rest}: no such view on the screen");
                return;
            }
            bool left = parts.Length < 2 || parts[1] != "right";
            var size = new Android.Graphics.Point();
            Activities.Last().WindowManager.DefaultDisplay.GetSize(size);
            float from = size.X * (left ? 0.9f : 0.1f), to = size.X * (left ? 0.1f : 0.9f);
            bool taken = view.DispatchTouchEvent(MotionEvent.Obtain(0, 0, MotionEventActions.Down, from, size.Y / 2f, 0));
            taken |= view.DispatchTouchEvent(MotionEvent.Obtain(0, 200, MotionEventActions.Up, to, size.Y / 2f, 0));
            if (!taken && view is ViewPager pager && pager.Adapter != null)
            {
                pager.CurrentItem += left ? 1 : -1;
            }
        }

        /// <summary>
        /// drag &lt;list id name&gt; &lt;index&gt; &lt;target id name&gt; [n]: a finger put on the list item (its innermost view that takes
        /// the touch), moved up, let go over the target (the n-th view of that name, from 0): the drag the item starts is dropped
        /// there (Entered, Drop, Exited, then Ended).
        /// </summary>
        private void Drag(string rest)
        {
            var parts = rest.Split(' ');
            int nth = parts.Length > 3 ? int.Parse(parts[3], CultureInfo.InvariantCulture) : 0;
            var target = Nth(parts.ElementAtOrDefault(2), nth);
            var item = parts.Length >= 3 && FindView(parts[0]) is RecyclerView list && int.TryParse(parts[1], out int index) ? list.FindViewHolderForAdapterPosition(index)?.ItemView : null;
            var source = item == null ? null : Tree(item).FirstOrDefault(v => v.DispatchTouchEvent(MotionEvent.Obtain(0, 0, MotionEventActions.Down, 20, 200, 0)));
            if (source == null)
            {
                _notes.Add($"drag {rest}: no list item there takes the touch");
                return;
            }
            source.DispatchTouchEvent(MotionEvent.Obtain(0, 100, MotionEventActions.Move, 20, 100, 0));
            if (!View.DropOn(target))
            {
                _notes.Add($"drag {rest}: nothing there takes the drop");
            }
            source.DispatchTouchEvent(MotionEvent.Obtain(0, 200, MotionEventActions.Up, 20, 100, 0));
        }

        /// <summary>slide &lt;view id name&gt; &lt;x&gt; &lt;y&gt;: a finger put on the view's middle and moved by those fractions of its size (right, down), then let go.</summary>
        private void Slide(string rest)
        {
            var parts = rest.Split(' ');
            var view = parts.Length == 3 ? FindView(parts[0]) : null;
            if (view == null)
            {
                _notes.Add($"slide {rest}: no such view on the screen");
                return;
            }
            float x = view.Width / 2f, y = view.Height / 2f;
            float toX = x + view.Width * float.Parse(parts[1], CultureInfo.InvariantCulture), toY = y + view.Height * float.Parse(parts[2], CultureInfo.InvariantCulture);
            view.DispatchTouchEvent(MotionEvent.Obtain(0, 0, MotionEventActions.Down, x, y, 0));
            view.DispatchTouchEvent(MotionEvent.Obtain(0, 100, MotionEventActions.Move, toX, toY, 0));
            view.DispatchTouchEvent(MotionEvent.Obtain(0, 200, MotionEventActions.Up, toX, toY, 0));
        }

        /// <summary>The n-th visible view (from 0) of the front activity with the id name.</summary>
        private View Nth(string name, int nth) =>
            Tree(Activities.LastOrDefault()?.Window.DecorView).Where(v => v.Visibility == ViewStates.Visible && ScreenPrinter.IdName(v) == name).ElementAtOrDefault(nth);

        /// <summary>The views under the view, children before their parent.</summary>
        private static IEnumerable<View> Tree(View view) => view == null ? Enumerable.Empty<View>() :
            (view is ViewGroup group ? Enumerable.Range(0, group.ChildCount).SelectMany(i => Tree(group.GetChildAt(i))) : Enumerable.Empty<View>()).Append(view);

        /// <summary>The item, then the view it wraps (its first child, and so on): a tap on the item lands on the innermost one that listens.</summary>
        private static IEnumerable<View> Wrapped(View item)
        {
            for (var view = item; view != null; view = (view as ViewGroup)?.ChildCount > 0 ? ((ViewGroup)view).GetChildAt(0) : null)
            {
                yield return view;
            }
        }

        private void Back()
        {
            var dialog = TopDialog();
            if (dialog != null)
            {
                if (dialog.Cancelable)
                {
                    dialog.Cancel();
                }
                else
                {
                    _notes.Add("back: the dialog cannot be cancelled");
                }
            }
            else if (!(AndroidHost.Host as ActivityStack)?.Back() ?? true)
            {
                _notes.Add("back: no activity");
            }
        }

        private Dialog TopDialog()
        {
            lock (AndroidHost.Dialogs) { return AndroidHost.Dialogs.LastOrDefault(); }
        }

        private View FindView(string name) => ScreenPrinter.Find(TopDialog()?.ContentView, name) ?? ScreenPrinter.Find(Activities.LastOrDefault()?.Window.DecorView, name);

        private void Report(Exception e)
        {
            var error = e is AggregateException aggregate && aggregate.InnerExceptions.Count == 1 ? aggregate.InnerException : e;
            Console.Error.WriteLine("error: " + error);
            lock (_notes) { _notes.Add($"error: {error.GetType().Name}: {error.Message}"); }
        }
    }

    /// <summary>The command line: <c>Android.Host [--script &lt;file&gt;]</c>.</summary>
    public static class Program
    {
        /// <summary>Starts the app, then runs commands from standard input or the script until quit or the end of input.</summary>
        public static int Main(string[] args)
        {
            int at = Array.IndexOf(args, "--script");
            string script = at >= 0 && at + 1 < args.Length ? args[at + 1] : null;
            var host = new Host();
            Console.WriteLine(host.Start());
            var lines = new BlockingCollection<string>();
            var reader = new Thread(() =>
            {
                using (var input = script != null ? File.OpenText(script) : Console.In)
                {
                    for (string line; (line = input.ReadLine()) != null;)
                    {
                        lines.Add(line);
                    }
                }
                lines.CompleteAdding();
            }) { IsBackground = true };
            reader.Start();
            while (true)
            {
                string line = null;
                while (!lines.IsCompleted && !lines.TryTake(out line))
                {
                    host.Run(TimeSpan.FromMilliseconds(50), TimeSpan.MaxValue);
                }
                if (line == null)
                {
                    return 0;
                }
                if (line.Trim().Length == 0 || line.TrimStart().StartsWith("#", StringComparison.Ordinal))
                {
                    continue;
                }
                Console.WriteLine("> " + line);
                var screen = host.Execute(line);
                if (screen == null)
                {
                    return 0;
                }
                Console.WriteLine(screen);
            }
        }
    }
}
