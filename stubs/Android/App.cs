// Stand-in for Android's application framework (Mono.Android): the host that runs the app's
// activities, its UI thread, dialogs and toasts. Not Android: only what src/ calls, done plainly.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Views;

namespace Android.App
{
    /// <summary>
    /// The phone's side of the stand-in: one UI thread with a queue (the looper), the activity
    /// stack, the dialogs shown and the device facts. The device runner drives it.
    /// </summary>
    public static class Host
    {
        public static Action<string> Output = Console.WriteLine;
        public static string DeviceId = "", SimOperator = "", Sdk = "19";
        public static bool Connected = true, Bluetooth = true;
        public static List<string> Paired = new List<string>();
        public static readonly List<Activity> Stack = new List<Activity>();
        public static readonly List<Dialog> Dialogs = new List<Dialog>();

        static readonly BlockingCollection<Action> queue = new BlockingCollection<Action>();
        static int pending;
        static Thread ui;

        public static Activity Front { get { lock (Stack) return Stack.LastOrDefault(); } }
        public static bool OnUiThread { get { return Thread.CurrentThread == ui; } }

        internal static void Report(string line) { Output(line); }

        /// <summary>Posts work to the UI thread's queue.</summary>
        public static void Post(Action action)
        {
            if (ui == null)
            {
                ui = new Thread(() =>
                {
                    foreach (var a in queue.GetConsumingEnumerable())
                    {
                        try { a(); }
                        catch (Exception e) { Report("FATAL EXCEPTION: " + e); }
                        Interlocked.Decrement(ref pending);
                    }
                }) { IsBackground = true, Name = "main" };
                ui.Start();
            }
            Interlocked.Increment(ref pending);
            queue.Add(action);
        }

        /// <summary>Runs an action on the UI thread and waits for it.</summary>
        public static void Run(Action action)
        {
            using (var done = new ManualResetEventSlim())
            {
                Post(() => { try { action(); } finally { done.Set(); } });
                done.Wait();
            }
        }

        internal static void CheckLooper()
        {
            if (!OnUiThread)
                throw new Java.Lang.RuntimeException("Can't create handler inside thread that has not called Looper.prepare()");
        }

        /// <summary>Clears the stack and starts the activity marked MainLauncher in the assembly.</summary>
        public static void Launch(Assembly app)
        {
            Run(() => { lock (Stack) Stack.Clear(); lock (Dialogs) Dialogs.Clear(); Content.Prefs.Clear(); });
            Start(app.GetTypes().First(t => t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true));
        }

        /// <summary>As on Android, the activity is created later on the UI thread, from any thread.</summary>
        public static void Start(Type type)
        {
            Post(() =>
            {
                var activity = (Activity)Activator.CreateInstance(type);
                lock (Stack) Stack.Add(activity);
                Report("activity: " + type.Name);
                activity.Create();
            });
        }

        /// <summary>The Back key: the front activity's OnKeyDown, else it finishes.</summary>
        public static void Back()
        {
            Activity front = Front;
            if (front != null && !front.OnKeyDown(Keycode.Back, new KeyEvent()))
            {
                lock (Stack) Stack.Remove(front);
                Report("activity finished: " + front.GetType().Name + (Front == null ? "" : ", back to " + Front.GetType().Name));
            }
        }

        /// <summary>Waits until the UI queue is empty, no progress dialog shows and no pool work waits.</summary>
        public static bool WaitIdle(int timeoutMs = 60000)
        {
            int quiet = 0;
            for (var start = DateTime.Now; (DateTime.Now - start).TotalMilliseconds < timeoutMs; Thread.Sleep(40))
            {
                bool busy;
                lock (Dialogs) busy = Dialogs.Any(d => d is ProgressDialog);
                busy |= Volatile.Read(ref pending) > 0 || ThreadPool.PendingWorkItemCount > 0;
                quiet = busy ? 0 : quiet + 1;
                if (quiet == 4)
                    return true;
            }
            return false;
        }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public string Label { get; set; }
        public string Theme { get; set; }
        public string Icon { get; set; }
        public bool MainLauncher { get; set; }
        public ScreenOrientation ScreenOrientation { get; set; }
    }

    public class Application
    {
        public static Context Context { get; } = new Context();
    }

    public class ActionBar
    {
        public string Title { get; set; }
        /// <summary>
        /// These setters have empty bodies here; on Android they change what the action bar shows,
        /// such as the home button.
        /// </summary>
        public void SetDisplayHomeAsUpEnabled(bool value) { }
        public void SetHomeButtonEnabled(bool value) { }
        public void SetDisplayShowTitleEnabled(bool value) { }
    }

    public class Activity : Context
    {
        View content;
        readonly Dictionary<int, Dialog> dialogs = new Dictionary<int, Dialog>();

        public ActionBar ActionBar { get; } = new ActionBar();
        public LayoutInflater LayoutInflater { get { return new LayoutInflater(this); } }
        public View ContentView { get { return content; } }

        public Activity()
        {
            ActionBar.Title = GetType().GetCustomAttribute<ActivityAttribute>()?.Label ?? GetType().Name;
        }

        internal void Create()
        {
            // Only OnCreate and OnPostCreate run, each with a null bundle; unlike Android, nothing
            // here calls OnStart or OnResume, and a finished activity later gets no OnPause,
            // OnStop or OnDestroy.
            OnCreate(null);
            OnPostCreate(null);
        }

        protected virtual void OnCreate(Bundle savedInstanceState) { }
        protected virtual void OnPostCreate(Bundle savedInstanceState) { }
        public virtual bool OnKeyDown(Keycode keyCode, KeyEvent e) { return false; }
        public virtual bool OnOptionsItemSelected(IMenuItem item) { return false; }
        protected virtual Dialog OnCreateDialog(int id) { return null; }

        public void SetContentView(int layoutResID) { content = LayoutInflater.Inflate(layoutResID, null); }
        public T FindViewById<T>(int id) where T : View { return (T)FindViewById(id); }
        public View FindViewById(int id) { return content?.FindViewById(id); }

        public void StartActivity(Type type) { StartActivity(new Intent(this, type)); }
        public void StartActivity(Intent intent) { Host.Start(intent.Type); }

        public void RunOnUiThread(Action action)
        {
            if (Host.OnUiThread)
                action();
            else
                Host.Post(action);
        }

        /// <summary>OnCreateDialog runs once per id; later calls show the same dialog.</summary>
        public void ShowDialog(int id)
        {
            // A null from OnCreateDialog is stored and then throws on Show here, whereas Android's
            // ShowDialog shows nothing for it; no OnPrepareDialog runs before each show either,
            // unlike Android.
            if (!dialogs.TryGetValue(id, out Dialog dialog))
                dialogs[id] = dialog = OnCreateDialog(id);
            dialog.Show();
        }
    }

    public class Dialog
    {
        public string Title, Message;
        public readonly List<KeyValuePair<string, EventHandler<DialogClickEventArgs>>> Buttons = new List<KeyValuePair<string, EventHandler<DialogClickEventArgs>>>();

        public Dialog(Context context) { Host.CheckLooper(); }

        public virtual void Show()
        {
            Host.CheckLooper();
            lock (Host.Dialogs) if (!Host.Dialogs.Contains(this)) Host.Dialogs.Add(this);
            Host.Report("dialog: " + this);
        }

        /// <summary>May come from any thread.</summary>
        public void Dismiss() { lock (Host.Dialogs) Host.Dialogs.Remove(this); }
        public void Hide() { Dismiss(); }

        /// <summary>Presses a button: the dialog closes and its handler runs.</summary>
        public void Press(string label)
        {
            Dismiss();
            // The button's index gives which: with buttons set by the builder, a positive button
            // first gives -1 and a negative one after it gives -2, as on Android; but a dialog
            // with only a negative button gives -1 here, where Android passes -2.
            int which = -1 - Buttons.FindIndex(b => b.Key == label);
            Buttons.First(b => b.Key == label).Value?.Invoke(this, new DialogClickEventArgs(which));
        }

        public override string ToString()
        {
            return Title + " | " + Message + " | [" + string.Join("] [", Buttons.Select(b => b.Key)) + "]";
        }
    }

    public class AlertDialog : Dialog
    {
        public AlertDialog(Context context) : base(context) { }

        public class Builder
        {
            readonly Context context;
            string title, message;
            readonly List<KeyValuePair<string, EventHandler<DialogClickEventArgs>>> buttons = new List<KeyValuePair<string, EventHandler<DialogClickEventArgs>>>();

            public Builder(Context context) { this.context = context; }
            public Builder SetTitle(string value) { title = value; return this; }
            public Builder SetMessage(string value) { message = value; return this; }
            /// <summary>
            /// Each call adds a button here, the later positive one first; Android's builder keeps
            /// a single positive button, the last one set.
            /// </summary>
            public Builder SetPositiveButton(string text, EventHandler<DialogClickEventArgs> handler) { buttons.Insert(0, new KeyValuePair<string, EventHandler<DialogClickEventArgs>>(text, handler)); return this; }
            public Builder SetNegativeButton(string text, EventHandler<DialogClickEventArgs> handler) { buttons.Add(new KeyValuePair<string, EventHandler<DialogClickEventArgs>>(text, handler)); return this; }

            public AlertDialog Show()
            {
                var dialog = new AlertDialog(context) { Title = title, Message = message };
                dialog.Buttons.AddRange(buttons);
                dialog.Show();
                return dialog;
            }
        }
    }

    public class ProgressDialog : AlertDialog
    {
        public ProgressDialog(Context context) : base(context) { }

        /// <summary>
        /// The indeterminate flag is ignored here; Android passes it to SetIndeterminate.
        /// </summary>
        public static ProgressDialog Show(Context context, string title, string message, bool indeterminate)
        {
            var dialog = new ProgressDialog(context) { Title = title, Message = message };
            dialog.Show();
            return dialog;
        }
    }

    public class DatePickerDialog : AlertDialog
    {
        readonly EventHandler<DateSetEventArgs> callBack;

        /// <summary>monthOfYear is zero-based, as on Android.</summary>
        public DatePickerDialog(Context context, EventHandler<DateSetEventArgs> callBack, int year, int monthOfYear, int dayOfMonth) : base(context)
        {
            this.callBack = callBack;
            Title = "Fecha";
            Message = new DateTime(year, monthOfYear + 1, dayOfMonth).ToString("yyyy-MM-dd");
        }

        /// <summary>Sets the date and confirms: the dialog closes and the handler gets the date.</summary>
        public void SetDate(DateTime date)
        {
            Dismiss();
            Message = date.ToString("yyyy-MM-dd");
            callBack?.Invoke(this, new DateSetEventArgs(date));
        }

        public class DateSetEventArgs : EventArgs
        {
            public DateSetEventArgs(DateTime date) { Date = date; }
            public DateTime Date { get; }
        }
    }
}
