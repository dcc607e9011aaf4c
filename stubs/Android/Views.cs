// Stand-in for Android's views and widgets (Mono.Android and Support v4's DrawerLayout): views
// are built from the app's own layout files. Not Android: only what src/ calls, done plainly.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Runtime;
using Android.Support.V4.Widget;
using Android.Views;
using Android.Webkit;
using Android.Widget;

namespace Android
{
    public class Resource
    {
        public class Layout
        {
            public const int SimpleListItem1 = 17367043;
            public const int SimpleSpinnerItem = 17367048;
            public const int SimpleSpinnerDropDownItem = 17367049;
        }

        public class Id
        {
            public const int Home = 16908332;
            public const int Text1 = 16908308;
        }
    }
}

namespace Android.Runtime
{
    [AttributeUsage(AttributeTargets.Assembly)]
    public sealed class ResourceDesignerAttribute : Attribute
    {
        public ResourceDesignerAttribute(string fullName) { FullName = fullName; }
        public string FullName { get; }
        public bool IsApplication { get; set; }
    }

    /// <summary>The app's Resource class, found through its ResourceDesignerAttribute, as Xamarin does.</summary>
    public static class AppResources
    {
        static Type app;

        static Type App
        {
            get
            {
                return app ?? (app = AppDomain.CurrentDomain.GetAssemblies()
                    .Select(a => new { a, attr = a.GetCustomAttribute<ResourceDesignerAttribute>() })
                    .Where(x => x.attr != null).Select(x => x.a.GetType(x.attr.FullName)).First());
            }
        }

        static FieldInfo[] Fields(string kind) { return App.GetNestedType(kind).GetFields(); }

        public static int Value(string kind, string name) { return (int)Fields(kind).First(f => f.Name == name).GetValue(null); }

        public static string Name(string kind, int value) { return Fields(kind).FirstOrDefault(f => (int)f.GetValue(null) == value)?.Name; }

        public static string LayoutFile(string name)
        {
            return Path.Combine(Path.GetDirectoryName(App.Assembly.Location), "Resources", "layout", name + ".axml");
        }
    }
}

namespace Android.Views
{
    public enum ViewStates { Visible = 0, Invisible = 4, Gone = 8 }

    public enum Keycode { Back = 4 }

    public class KeyEvent { }

    public interface IMenuItem
    {
        int ItemId { get; }
    }

    public class View
    {
        public int Id { get; set; }
        public Java.Lang.Object Tag { get; set; }
        public ViewStates Visibility { get; set; }
        public event EventHandler Click;

        public virtual IEnumerable<View> Tree() { yield return this; }

        public T FindViewById<T>(int id) where T : View { return (T)FindViewById(id); }
        public View FindViewById(int id) { return Tree().FirstOrDefault(v => v.Id == id); }

        /// <summary>
        /// This is always true here; Android returns false for a view that cannot take focus.
        /// </summary>
        public bool RequestFocus() { return true; }
        public bool PerformClick() { Click?.Invoke(this, EventArgs.Empty); return Click != null; }

        public override string ToString()
        {
            return GetType().Name + " " + (AppResources.Name("Id", Id) ?? "-") + (Visibility == ViewStates.Visible ? "" : " (" + Visibility + ")");
        }
    }

    public class ViewGroup : View
    {
        public readonly List<View> Children = new List<View>();

        public override IEnumerable<View> Tree() { return base.Tree().Concat(Children.SelectMany(c => c.Tree())); }
    }

    public class LayoutInflater
    {
        static readonly XNamespace android = "http://schemas.android.com/apk/res/android";

        public LayoutInflater(Context context) { }

        /// <summary>Builds the views of Resources/layout/NAME.axml; framework rows are one TextView.</summary>
        public View Inflate(int resource, ViewGroup root)
        {
            if (resource == Resource.Layout.SimpleListItem1 || resource == Resource.Layout.SimpleSpinnerItem || resource == Resource.Layout.SimpleSpinnerDropDownItem)
                return new TextView { Id = Resource.Id.Text1 };
            // The root argument is ignored here; Android attaches the inflated views to a non-null
            // root.
            return Build(XDocument.Load(AppResources.LayoutFile(AppResources.Name("Layout", resource))).Root);
        }

        static View Build(XElement element)
        {
            View view;
            switch (element.Name.LocalName.Split('.').Last())
            {
                case "Button": view = new Button(); break;
                case "EditText": view = new EditText(); break;
                case "TextView": view = new TextView(); break;
                case "ImageView": view = new ImageView(); break;
                case "ImageButton": view = new ImageButton(); break;
                case "ListView": view = new ListView(); break;
                case "Spinner": view = new Spinner(); break;
                case "WebView": view = new WebView(); break;
                case "DrawerLayout": view = new DrawerLayout(); break;
                // Any other tag becomes a plain ViewGroup here, whereas Android instantiates that
                // class and throws InflateException for one it cannot find.
                default: view = new ViewGroup(); break;
            }
            string id = (string)element.Attribute(android + "id");
            if (id != null)
                view.Id = AppResources.Value("Id", id.Substring(id.IndexOf('/') + 1));
            if (element.Attribute(android + "tag") != null)
                view.Tag = (string)element.Attribute(android + "tag");
            if (view is TextView text)
                text.Text = (string)element.Attribute(android + "text") ?? "";
            string visibility = (string)element.Attribute(android + "visibility");
            if (visibility != null)
                view.Visibility = (ViewStates)Enum.Parse(typeof(ViewStates), visibility, true);
            if (view is ViewGroup group)
                group.Children.AddRange(element.Elements().Select(Build));
            return view;
        }
    }
}

namespace Android.Widget
{
    public enum ToastLength { Short = 0, Long = 1 }

    public class Toast
    {
        string text;

        public Toast(Context context) { Host.CheckLooper(); }

        public ToastLength Duration { get; set; }
        public View View { get; set; }

        public static Toast MakeText(Context context, string text, ToastLength duration)
        {
            return new Toast(context) { text = text, Duration = duration };
        }

        public void Show()
        {
            Host.CheckLooper();
            Host.Report("toast: " + (text ?? string.Join(" ", View.Tree().OfType<TextView>().Select(t => t.Text))));
        }
    }

    public class TextView : View
    {
        public string Text { get; set; }
        public Color TextColor { get; private set; }
        public void SetTextColor(Color color) { TextColor = color; }
        public override string ToString() { return base.ToString() + " \"" + Text + "\""; }
    }

    public class EditText : TextView
    {
        public int Selection { get; private set; }
        public void SetSelection(int index) { Selection = index; }
    }

    public class Button : TextView { }

    public class ImageView : View
    {
        public Bitmap Bitmap { get; private set; }
        public void SetImageBitmap(Bitmap bm) { Bitmap = bm; }
        public override string ToString() { return base.ToString() + (Bitmap == null ? " (no image)" : " " + Bitmap.Path); }
    }

    public class ImageButton : ImageView { }

    public abstract class BaseAdapter
    {
        public abstract int Count { get; }
        public abstract long GetItemId(int position);
        public abstract View GetView(int position, View convertView, ViewGroup parent);
    }

    public abstract class BaseAdapter<T> : BaseAdapter
    {
        public abstract T this[int position] { get; }
    }

    public class ArrayAdapter : BaseAdapter
    {
        readonly IList objects;
        readonly Context context;

        /// <summary>
        /// textViewResourceId is ignored here and each row is a new TextView holding the item's
        /// ToString; Android inflates the given layout for every row and reuses convertView.
        /// </summary>
        public ArrayAdapter(Context context, int textViewResourceId, IList objects)
        {
            this.context = context;
            this.objects = objects;
        }

        public override int Count { get { return objects.Count; } }
        public override long GetItemId(int position) { return position; }
        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            return new TextView { Id = Resource.Id.Text1, Text = objects[position]?.ToString() };
        }

        /// <summary>
        /// This has an empty body here; Android keeps this layout for the spinner's drop-down rows.
        /// </summary>
        public void SetDropDownViewResource(int resource) { }
    }

    public class ArrayAdapter<T> : ArrayAdapter
    {
        public ArrayAdapter(Context context, int textViewResourceId, IList<T> objects) : base(context, textViewResourceId, (IList)objects) { }
    }

    public abstract class AdapterView : ViewGroup
    {
        public virtual BaseAdapter Adapter { get; set; }

        /// <summary>Each row as the adapter draws it: the texts of its TextViews.</summary>
        public IEnumerable<string> Rows()
        {
            for (int i = 0; i < (Adapter?.Count ?? 0); i++)
                yield return string.Join(" | ", Adapter.GetView(i, null, this).Tree().OfType<TextView>().Select(t => t.Text));
        }

        public class ItemClickEventArgs : EventArgs
        {
            public ItemClickEventArgs(AdapterView parent, View view, int position, long id) { Parent = parent; View = view; Position = position; Id = id; }
            public AdapterView Parent { get; }
            public View View { get; }
            public int Position { get; }
            public long Id { get; }
        }

        public class ItemSelectedEventArgs : ItemClickEventArgs
        {
            public ItemSelectedEventArgs(AdapterView parent, View view, int position, long id) : base(parent, view, position, id) { }
        }
    }

    public class ListView : AdapterView
    {
        public event EventHandler<ItemClickEventArgs> ItemClick;

        public void PerformItemClick(int position)
        {
            ItemClick?.Invoke(this, new ItemClickEventArgs(this, Adapter.GetView(position, null, this), position, Adapter.GetItemId(position)));
        }
    }

    public class Spinner : AdapterView
    {
        BaseAdapter adapter;

        public event EventHandler<ItemSelectedEventArgs> ItemSelected;
        public int SelectedItemPosition { get; private set; } = -1;

        /// <summary>As Android does after layout, a spinner with items selects the first one.</summary>
        public override BaseAdapter Adapter
        {
            get { return adapter; }
            set
            {
                adapter = value;
                SelectedItemPosition = -1;
                // A null adapter throws at value.Count here; Android's spinner accepts null.
                if (value.Count > 0)
                    Host.Post(() => SetSelection(0));
            }
        }

        public void SetSelection(int position)
        {
            if (position == SelectedItemPosition)
                return;
            SelectedItemPosition = position;
            ItemSelected?.Invoke(this, new ItemSelectedEventArgs(this, adapter.GetView(position, null, this), position, adapter.GetItemId(position)));
        }
    }
}

namespace Android.Webkit
{
    public class WebSettings
    {
        public bool JavaScriptEnabled { get; set; }
    }

    public class WebViewClient
    {
        public virtual bool ShouldOverrideUrlLoading(WebView view, string url) { return false; }
    }

    /// <summary>Keeps the loaded address and its history; no page is rendered.</summary>
    public class WebView : View
    {
        readonly List<string> history = new List<string>();
        WebViewClient client;

        public WebSettings Settings { get; } = new WebSettings();
        public string Url { get { return history.LastOrDefault(); } }

        public void LoadUrl(string url) { history.Add(url); }
        public void SetWebViewClient(WebViewClient client) { this.client = client; }
        public bool CanGoBack() { return history.Count > 1; }
        /// <summary>
        /// With an empty or one-entry history this still removes an entry or throws; Android's
        /// goBack does nothing when there is no page to go back to.
        /// </summary>
        public void GoBack() { history.RemoveAt(history.Count - 1); }

        /// <summary>A link the user follows: the client may take it, else the view loads it.</summary>
        public void FollowLink(string url)
        {
            if (client == null || !client.ShouldOverrideUrlLoading(this, url))
                LoadUrl(url);
        }

        public override string ToString() { return base.ToString() + " " + Url; }
    }
}

namespace Android.Support.V4.Widget
{
    /// <summary>Content first, the drawer (a ListView) last, as in the app's layouts.</summary>
    public class DrawerLayout : ViewGroup
    {
        readonly HashSet<View> open = new HashSet<View>();
        IDrawerListener listener;

        public interface IDrawerListener
        {
            void OnDrawerClosed(View drawerView);
            void OnDrawerOpened(View drawerView);
            void OnDrawerSlide(View drawerView, float slideOffset);
            void OnDrawerStateChanged(int newState);
        }

        public View Drawer { get { return Children.Last(); } }

        public void SetDrawerListener(IDrawerListener listener) { this.listener = listener; }
        public bool IsDrawerOpen(View drawer) { return open.Contains(drawer); }

        public void OpenDrawer(View drawer)
        {
            // Only one slide call and one open or close callback happen here; Android animates,
            // sending many slides and OnDrawerStateChanged calls, which are never made here.
            if (!open.Add(drawer))
                return;
            listener?.OnDrawerSlide(drawer, 1f);
            listener?.OnDrawerOpened(drawer);
        }

        public void CloseDrawer(View drawer)
        {
            if (!open.Remove(drawer))
                return;
            listener?.OnDrawerSlide(drawer, 0f);
            listener?.OnDrawerClosed(drawer);
        }

        public override string ToString() { return base.ToString() + (IsDrawerOpen(Drawer) ? " (drawer open)" : " (drawer closed)"); }
    }
}

namespace Android.Support.V4.App
{
    public class ActionBarDrawerToggle : DrawerLayout.IDrawerListener
    {
        readonly DrawerLayout drawerLayout;

        /// <summary>
        /// The activity and the three resource ids are ignored here, and SyncState below does
        /// nothing; on Android they set the drawer icon and its accessibility descriptions.
        /// </summary>
        public ActionBarDrawerToggle(Activity activity, DrawerLayout drawerLayout, int drawerImageRes, int openDrawerContentDescRes, int closeDrawerContentDescRes)
        {
            this.drawerLayout = drawerLayout;
        }

        public virtual void OnDrawerOpened(View drawerView) { }
        public virtual void OnDrawerClosed(View drawerView) { }
        public virtual void OnDrawerSlide(View drawerView, float slideOffset) { }
        public virtual void OnDrawerStateChanged(int newState) { }
        public void SyncState() { }

        /// <summary>The home item opens the drawer, or closes it when open.</summary>
        public bool OnOptionsItemSelected(IMenuItem item)
        {
            if (item == null || item.ItemId != Android.Resource.Id.Home)
                return false;
            if (drawerLayout.IsDrawerOpen(drawerLayout.Drawer))
                drawerLayout.CloseDrawer(drawerLayout.Drawer);
            else
                drawerLayout.OpenDrawer(drawerLayout.Drawer);
            return true;
        }
    }
}
