// Stand-in for the phone and the user's fingers: sets up the device (its facts and data folder),
// starts the app's launcher activity on the Android stand-in and runs one user command at a time
// on the UI thread, waiting until the app's background work is over. Not a phone.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Android.App;
using Android.Runtime;
using Android.Views;
using Android.Webkit;
using Android.Widget;

namespace Device
{
    public class Driver
    {
        class HomeItem : IMenuItem
        {
            public int ItemId { get { return Android.Resource.Id.Home; } }
        }

        /// <summary>Settings: device_id, sim_operator, sdk, network (on/off), bluetooth (on/off), paired (names, comma), data (folder).</summary>
        public static void Start(IDictionary<string, string> settings)
        {
            string Get(string key, string value) { return settings.TryGetValue(key, out string v) ? v : value; }
            string data = Path.GetFullPath(Get("data", "device-data"));
            Directory.CreateDirectory(Path.Combine(data, "Documents"));
            Directory.CreateDirectory(Path.Combine(data, "Pictures"));
            Environment.SetEnvironmentVariable("HOME", data);
            Host.DeviceId = Get("device_id", "");
            Host.SimOperator = Get("sim_operator", "");
            Host.Sdk = Get("sdk", "19");
            Host.Connected = Get("network", "on") == "on";
            Host.Bluetooth = Get("bluetooth", "on") == "on";
            Host.Paired = Get("paired", "").Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries).ToList();
            Host.Launch(typeof(Ixtetra.Resource).Assembly);
            Host.WaitIdle();
        }

        /// <summary>Runs one command line on the UI thread, then waits until the app is idle.</summary>
        public static void Do(string line)
        {
            string[] words = line.Trim().Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0)
                return;
            string arg = words.Length > 1 ? words[1] : "", rest = words.Length > 2 ? words[2] : "";
            Host.Run(() =>
            {
                try { Command(words[0], arg, rest); }
                catch (Exception e) { Host.Output("error: " + e.Message); }
            });
            if (!Host.WaitIdle())
                Host.Output("error: the app is still busy");
        }

        static View Find(string id)
        {
            View view = Host.Front?.FindViewById(AppResources.Value("Id", id));
            if (view == null)
                throw new InvalidOperationException("no view " + id + " on this screen");
            return view;
        }

        static Dialog Top(Func<Dialog, bool> match)
        {
            lock (Host.Dialogs)
                return Host.Dialogs.LastOrDefault(match) ?? throw new InvalidOperationException("no such dialog shown");
        }

        static void Command(string command, string arg, string rest)
        {
            switch (command)
            {
                case "tap":
                    View view = Find(arg);
                    if (view.Visibility != ViewStates.Visible)
                        throw new InvalidOperationException(arg + " is not visible");
                    view.PerformClick();
                    break;
                case "type":
                    string text = (arg + " " + rest).Substring(arg.Length + 1);
                    if (Find(arg) is WebView web)
                        web.FollowLink(text);
                    else
                        ((EditText)Find(arg)).Text = text;
                    break;
                case "select": ((Spinner)Find(arg)).SetSelection(int.Parse(rest)); break;
                case "item": ((ListView)Find(arg)).PerformItemClick(int.Parse(rest)); break;
                // This stands for the action bar's Up button. On Android, a tap on it reaches
                // OnOptionsItemSelected with the item id android.R.id.home, which is the only
                // member HomeItem gives.
                case "home": Host.Front.OnOptionsItemSelected(new HomeItem()); break;
                case "back": Host.Back(); break;
                case "button":
                    string label = (arg + " " + rest).Trim();
                    Top(d => d.Buttons.Any(b => b.Key == label)).Press(label);
                    break;
                case "date": ((DatePickerDialog)Top(d => d is DatePickerDialog)).SetDate(DateTime.Parse(arg)); break;
                case "start": Host.Start(typeof(Ixtetra.Resource).Assembly.GetType("Ixtetra." + arg, true)); break;
                case "show": Show(); break;
                default: throw new InvalidOperationException("unknown command " + command);
            }
        }

        static void Show()
        {
            Activity front = Host.Front;
            if (front == null)
            {
                Host.Output("screen: none");
                return;
            }
            Host.Output("screen: " + front.GetType().Name + " \"" + front.ActionBar.Title + "\"");
            foreach (View view in front.ContentView?.Tree() ?? Enumerable.Empty<View>())
            {
                Host.Output("  " + view);
                if (view is AdapterView list)
                    foreach (string row in list.Rows())
                        Host.Output("    - " + row);
            }
            lock (Host.Dialogs)
                foreach (Dialog dialog in Host.Dialogs)
                    Host.Output("  dialog: " + dialog);
        }
    }
}
