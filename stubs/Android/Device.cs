// Stand-in for Android's content, OS, network, telephony, Bluetooth and graphics services and the
// Java types Mono.Android exposes. Not Android: only what src/ calls; device facts come from Host.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.Json;
using Android.App;

namespace Android.Content
{
    public enum FileCreationMode { Private = 0 }

    public class Context
    {
        public const string ConnectivityService = "connectivity";
        public const string TelephonyService = "phone";

        public ISharedPreferences GetSharedPreferences(string name, FileCreationMode mode) { return Prefs.Get(name); }

        public Java.Lang.Object GetSystemService(string name)
        {
            if (name == TelephonyService)
                return new Telephony.TelephonyManager();
            // Any other name gives null here, while Android returns a service for many more names.
            return name == ConnectivityService ? new Net.ConnectivityManager() : null;
        }
    }

    public class Intent
    {
        public Intent(Context packageContext, Type type) { Type = type; }
        public Type Type { get; }
    }

    public class DialogClickEventArgs : EventArgs
    {
        public DialogClickEventArgs(int which) { Which = which; }
        public int Which { get; }
    }

    public interface ISharedPreferences
    {
        string GetString(string key, string defValue);
        ISharedPreferencesEditor Edit();
    }

    public interface ISharedPreferencesEditor
    {
        ISharedPreferencesEditor Clear();
        ISharedPreferencesEditor PutString(string key, string value);
        void Apply();
    }

    /// <summary>Preferences per name, kept in HOME/shared_prefs/NAME.json.</summary>
    public static class Prefs
    {
        static readonly Dictionary<string, Store> all = new Dictionary<string, Store>();

        public static ISharedPreferences Get(string name)
        {
            lock (all)
                return all.TryGetValue(name, out Store s) ? s : all[name] = new Store(name);
        }

        public static void Clear() { lock (all) all.Clear(); }

        class Store : ISharedPreferences
        {
            readonly string file;
            readonly Dictionary<string, string> map;

            public Store(string name)
            {
                file = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "shared_prefs", name + ".json");
                map = File.Exists(file) ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(file)) : new Dictionary<string, string>();
            }

            public string GetString(string key, string defValue)
            {
                lock (map)
                    return map.TryGetValue(key, out string v) ? v : defValue;
            }

            public ISharedPreferencesEditor Edit() { return new Editor(this); }

            /// <summary>As on Android: Apply clears first when Clear was called, then puts; null removes.</summary>
            class Editor : ISharedPreferencesEditor
            {
                readonly Store store;
                readonly Dictionary<string, string> puts = new Dictionary<string, string>();
                bool clear;

                public Editor(Store store) { this.store = store; }

                public ISharedPreferencesEditor Clear() { clear = true; return this; }
                public ISharedPreferencesEditor PutString(string key, string value) { puts[key] = value; return this; }

                public void Apply()
                {
                    lock (store.map)
                    {
                        if (clear)
                            store.map.Clear();
                        foreach (var p in puts)
                            if (p.Value == null)
                                store.map.Remove(p.Key);
                            else
                                store.map[p.Key] = p.Value;
                        clear = false;
                        puts.Clear();
                        Directory.CreateDirectory(Path.GetDirectoryName(store.file));
                        File.WriteAllText(store.file, JsonSerializer.Serialize(store.map));
                    }
                }
            }
        }
    }
}

namespace Android.Content.PM
{
    public enum ScreenOrientation { Unspecified = -1, Portrait = 1, SensorPortrait = 7 }
}

namespace Android.OS
{
    public class Bundle { }

    public class Build
    {
        public static class VERSION
        {
            public static string Sdk { get { return Host.Sdk; } }
        }
    }
}

namespace Android.Net
{
    public class Uri { }

    public class ConnectivityManager : Java.Lang.Object
    {
        /// <summary>
        /// There is always exactly one network here, connected or not according to Host.Connected;
        /// Android lists each network the device has.
        /// </summary>
        public NetworkInfo[] GetAllNetworkInfo() { return new[] { new NetworkInfo() }; }
    }

    public class NetworkInfo
    {
        public enum State { Connected, Disconnected }

        public State GetState() { return Host.Connected ? State.Connected : State.Disconnected; }
    }
}

namespace Android.Telephony
{
    public class TelephonyManager : Java.Lang.Object
    {
        /// <summary>
        /// No permission is checked here; Android needs READ_PHONE_STATE for the device id and
        /// throws SecurityException without it.
        /// </summary>
        public string DeviceId { get { return Host.DeviceId; } }
        public string SimOperator { get { return Host.SimOperator; } }
    }
}

namespace Android.Bluetooth
{
    public class BluetoothAdapter
    {
        /// <summary>
        /// This is never null here, and each call gives a new adapter; Android returns null on a
        /// device without Bluetooth.
        /// </summary>
        public static BluetoothAdapter DefaultAdapter { get { return new BluetoothAdapter(); } }
        public bool IsEnabled { get { return Host.Bluetooth; } }
        /// <summary>
        /// Paired names are returned even when Bluetooth is off; Android gives an empty set unless
        /// the adapter is on.
        /// </summary>
        public ICollection<BluetoothDevice> BondedDevices { get { return Host.Paired.Select(n => new BluetoothDevice(n)).ToList(); } }
    }

    public class BluetoothDevice
    {
        public BluetoothDevice(string name) { Name = name; }
        public string Name { get; }
        public BluetoothSocket CreateRfcommSocketToServiceRecord(Java.Util.UUID uuid) { return new BluetoothSocket(Name); }
    }

    /// <summary>A paired printer: the bytes written are added to HOME/printer-NAME.bin and shown on Close.</summary>
    public class BluetoothSocket
    {
        readonly string name;
        readonly MemoryStream sent = new MemoryStream();

        public BluetoothSocket(string name) { this.name = name; }

        public Stream InputStream { get { return Stream.Null; } }
        public Stream OutputStream { get { return sent; } }
        /// <summary>
        /// Connect never fails here; on Android it blocks and throws IOException when the device
        /// cannot be reached.
        /// </summary>
        public void Connect() { }

        public void Close()
        {
            byte[] bytes = sent.ToArray();
            using (var file = new FileStream(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "printer-" + name + ".bin"), FileMode.Append))
                file.Write(bytes, 0, bytes.Length);
            var text = new StringBuilder();
            foreach (byte b in bytes)
                text.Append(b == '\n' || (b >= 0x20 && b < 0x7f) ? ((char)b).ToString() : "\\x" + b.ToString("X2"));
            Host.Report("ticket " + name + ":\n" + text);
        }
    }
}

namespace Android.Graphics
{
    public class Bitmap
    {
        public Bitmap(string path) { Path = path; }
        public string Path { get; }
    }

    public static class BitmapFactory
    {
        /// <summary>
        /// Only the file's existence is checked and nothing is decoded; Android gives null for a
        /// file it cannot decode.
        /// </summary>
        public static Bitmap DecodeFile(string pathName) { return File.Exists(pathName) ? new Bitmap(pathName) : null; }
    }

    public struct Color
    {
        public int Argb;
        public static Color Black { get { return new Color { Argb = unchecked((int)0xFF000000) }; } }
    }
}

namespace Java.Lang
{
    /// <summary>Holds a value; the explicit int conversion is Convert.ToInt32(value), null giving 0.</summary>
    public class Object
    {
        object value;

        public static implicit operator Object(int value) { return new Object { value = value }; }
        public static implicit operator Object(string value) { return new Object { value = value }; }
        public static explicit operator int(Object value) { return Convert.ToInt32(value?.value); }
    }

    public class RuntimeException : Exception
    {
        public RuntimeException(string message) : base(message) { }
    }
}

namespace Java.IO
{
    public class IOException : Exception { }
    public class InputStream { }
    public class OutputStream { }
    public class InputStreamReader { public InputStreamReader(Stream stream) { } }
    public class BufferedReader { public BufferedReader(InputStreamReader reader) { } }
}

namespace Java.Util
{
    public class Date { }

    public class UUID
    {
        public string Value;
        /// <summary>
        /// The string is kept without parsing; Java's UUID.fromString throws on a malformed one.
        /// </summary>
        public static UUID FromString(string name) { return new UUID { Value = name }; }
    }
}

namespace Java.Text
{
    public class DateFormat { }
    public class SimpleDateFormat : DateFormat { public SimpleDateFormat(string pattern) { } }
}

// Namespaces the app only names in a using: one empty type each.
namespace Android.Provider { public static class MediaStore { } }
namespace Android.Preferences { public static class PreferenceManager { } }
namespace Android.Util { public static class Log { } }
namespace Android.Text { public static class TextUtils { } }
namespace Android.Views.InputMethods { public class InputMethodManager { } }
namespace Android.Views.Accessibility { public class AccessibilityEvent { } }
namespace Android.Hardware.Fingerprints { public class FingerprintManager { } }
