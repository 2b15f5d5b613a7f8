// Stand-in for Mono.Android (the Android host: Android.*, Java.*) and the Android Support
// libraries: a plain device and framework that lets the app's code run on net10.0, with only the
// members the app and its start call. Android.Device is the host's handle on it: the main queue
// and its clock, background work, and what the device has shown.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Linq;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Support.Design.Widget;
using Android.Views;
using Java.Interop;

namespace Android
{
    public static class Device
    {
        record Entry(long At, long Seq, object Owner, Action Work);
        static readonly List<Entry> queue = new List<Entry>();
        static readonly List<Task> background = new List<Task>();
        static long seq;
        public static readonly List<string> Lines = new List<string>();
        static long now;
        internal static Thread MainThread;

        /// <summary>Prints what the device shows and keeps it for a test to read.</summary>
        internal static void Show(string line)
        {
            lock (Lines) Lines.Add(line);
            Console.WriteLine(line);
        }
        internal static void Post(long delay, Action work, object owner = null)
        {
            lock (queue) queue.Add(new Entry(now + delay, seq++, owner, work));
        }
        internal static void Remove(object owner)
        {
            lock (queue) queue.RemoveAll(e => e.Owner == owner);
        }
        internal static void Background(Action work)
        {
            lock (background) background.Add(Task.Run(work));
        }

        /// <summary>
        /// Moves the clock on by ms, running on this thread, in order, the queued work that falls
        /// due, each time after the started background work has ended.
        /// </summary>
        public static void Run(long ms = 0)
        {
            long end = now + ms;
            for (;;)
            {
                Task[] started;
                lock (background) { started = background.ToArray(); background.Clear(); }
                Task.WaitAll(started);
                Entry next;
                lock (queue)
                {
                    next = queue.Where(e => e.At <= end).OrderBy(e => e.At).ThenBy(e => e.Seq).FirstOrDefault();
                    if (next == null) break;
                    queue.Remove(next);
                }
                now = next.At;
                try { next.Work(); }
                catch (Exception e) { AndroidEnvironment.Raise(e); }
            }
            now = end;
        }

        public static void Reset()
        {
            lock (queue) queue.Clear();
            lock (Lines) Lines.Clear();
            now = 0;
        }
    }

    /// <summary>Resolves ids through the app's Resource class and reads the files beside the build.</summary>
    static class Resources
    {
        static Type resource;
        /// <summary>Finds the app's Resource class once, when its activity is made.</summary>
        internal static void Use(Assembly app) => resource = app.GetTypes().Single(t => t.Name == "Resource" && !t.IsNested);
        static Exception NotFound(string what) => new KeyNotFoundException("Resources.NotFoundException: " + what);
        static Type Kind(string kind) => resource.GetNestedType(kind);

        public static string Name(string kind, int id) =>
            Kind(kind)?.GetFields().FirstOrDefault(f => (int)f.GetValue(null) == id)?.Name ?? throw NotFound($"{kind} 0x{id:x8}");
        public static int Id(string reference) =>
            reference == null ? View.NoId : (int?)Kind("Id")?.GetField(reference.Split('/')[1])?.GetValue(null) ?? throw NotFound(reference);
        public static string File(string folder, string name) =>
            Directory.GetFiles(Path.Combine(AppContext.BaseDirectory, "Resources", folder), name + ".*").FirstOrDefault() ?? throw NotFound($"{folder}/{name}");
        /// <summary>A value such as "@string/app_name", from Resources/values.</summary>
        public static string Value(string reference)
        {
            var parts = reference.TrimStart('@').Split('/');
            return Directory.GetFiles(Path.Combine(AppContext.BaseDirectory, "Resources", "values"), "*.xml")
                .SelectMany(f => XDocument.Load(f).Root.Elements(parts[0]))
                .FirstOrDefault(e => (string)e.Attribute("name") == parts[1])?.Value ?? throw NotFound(reference);
        }
    }
}

namespace Android.App
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public string Label, Theme;
        public bool MainLauncher, HardwareAccelerated;
        public ConfigChanges ConfigurationChanges;
        public ScreenOrientation ScreenOrientation;
    }

    public static class Application
    {
        public static Context Context { get; internal set; }
    }

    public class FragmentManager
    {
        internal Activity Activity;
    }

    /// <summary>The host drives the lifecycle through the Perform calls, as Android's Instrumentation does.</summary>
    public class Activity : Context
    {
        View content;
        public Activity()
        {
            // Application.Context here becomes the newest activity, whereas in Xamarin.Android it
            // is the application's own context, which lasts for the whole process.
            Application.Context = this;
            Resources.Use(GetType().Assembly);
            Device.MainThread = Thread.CurrentThread;
        }
        public string Title { get; private set; }
        public bool IsFinishing { get; private set; }
        public Window Window { get; } = new Window();
        public FragmentManager FragmentManager => new FragmentManager { Activity = this };
        public LayoutInflater LayoutInflater { get; } = new LayoutInflater();

        public void SetContentView(int layoutResID) => content = LayoutInflater.Inflate(layoutResID, null);
        public View FindViewById(int id) => content.FindViewById(id);
        public T FindViewById<T>(int id) where T : View => (T)FindViewById(id);
        public void RunOnUiThread(Action action)
        {
            if (Thread.CurrentThread == Device.MainThread) action();
            else Device.Post(0, action);
        }
        public void Finish()
        {
            // Only sets the flag and prints, whereas on Android Finish also takes the activity
            // through OnPause and OnDestroy; here those run only when the host calls the Perform
            // methods.
            IsFinishing = true;
            Device.Show("Finished: " + GetType().Name);
        }

        protected virtual void OnCreate(Bundle savedInstanceState) { }
        protected virtual void OnResume() { }
        protected virtual void OnPause() { }
        protected virtual void OnDestroy() { }
        public virtual void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Permission[] grantResults) { }

        /// <summary>Applies the activity's label and theme, which must exist, then creates it.</summary>
        public void PerformCreate(Bundle savedInstanceState)
        {
            var activity = GetType().GetCustomAttribute<ActivityAttribute>();
            Title = Resources.Value(activity.Label);
            Resources.Value(activity.Theme);
            OnCreate(savedInstanceState);
        }
        public void PerformResume() => OnResume();
        public void PerformPause() => OnPause();
        public void PerformDestroy() => OnDestroy();
    }

    public class Dialog
    {
        string title;
        View content;
        /// <summary>The dialog shown last.</summary>
        public static Dialog Shown { get; private set; }
        public void SetTitle(string title) => this.title = title;
        public void SetContentView(View view) => content = view;
        public T FindViewById<T>(int id) where T : View => (T)content.FindViewById(id);
        public void Show()
        {
            Shown = this;
            Device.Show("Dialog: " + title);
        }
    }

    /// <summary>Show makes the dialog, then has OnCreateView fill it with the activity's inflater.</summary>
    public class DialogFragment : Java.Lang.Object
    {
        public Dialog Dialog { get; private set; }
        public LayoutInflater LayoutInflater { get; private set; }
        public virtual View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState) => null;
        public void Show(FragmentManager manager, string tag)
        {
            // The dialog is built and shown before Show returns, whereas Android's
            // DialogFragment.Show commits a fragment transaction that runs later on the main
            // thread, so there OnCreateView is not reached within Show.
            LayoutInflater = manager.Activity.LayoutInflater;
            Dialog = new Dialog();
            Dialog.SetContentView(OnCreateView(LayoutInflater, null, null));
            Dialog.Show();
        }
    }
}

namespace Android.Content
{
    public enum ActivityFlags { NewTask = 0x10000000 }

    public class Context : Java.Lang.Object
    {
        public Android.Content.Res.AssetManager Assets { get; } = new Android.Content.Res.AssetManager();
        /// <summary>
        /// An id that is not a string resource throws KeyNotFoundException here, whereas Android
        /// throws Resources.NotFoundException.
        /// </summary>
        public string GetString(int resId) => Resources.Value("@string/" + Resources.Name("String", resId));
        /// <summary>
        /// Only prints the intent, whereas Android starts the matching activity or throws
        /// ActivityNotFoundException when nothing handles the intent.
        /// </summary>
        public void StartActivity(Intent intent) => Device.Show($"Started activity: {intent.Action} {intent.Data} {intent.Flags}");
    }

    public class Intent
    {
        public const string ActionView = "android.intent.action.VIEW";
        public Intent(string action, Android.Net.Uri uri)
        {
            Action = action;
            Data = uri;
        }
        public string Action { get; }
        public Android.Net.Uri Data { get; }
        public ActivityFlags Flags { get; private set; }
        public Intent AddFlags(ActivityFlags flags)
        {
            Flags |= flags;
            return this;
        }
    }
}

namespace Android.Content.Res
{
    public class AssetManager
    {
        /// <summary>Opens a file of Assets/; a missing one throws Java.IO.IOException, as on a device.</summary>
        public Stream Open(string fileName)
        {
            try { return File.OpenRead(Path.Combine(AppContext.BaseDirectory, "Assets", fileName)); }
            catch (IOException e) { throw new Java.IO.IOException(e.Message); }
        }
    }
}

namespace Android.Content.PM
{
    public enum ConfigChanges { Orientation = 0x80, ScreenSize = 0x400 }
    public enum ScreenOrientation { Landscape = 0 }
    public enum Permission { Denied = -1, Granted = 0 }
}

namespace Android.Graphics { public class Bitmap { } }
namespace Android.Media { public class MediaPlayer { } }
namespace Android.Net.Wifi { public class WifiManager { } }
namespace Android.Preferences { public class PreferenceManager { } }
namespace Android.Views.InputMethods { public class InputMethodManager { } }
namespace Android.Support.Design.Card { public class MaterialCardView { } }
namespace Android.Support.V4.App { public class ActivityCompat { } }
namespace Android.Support.V4.Content { public class ContextCompat { } public class PermissionChecker { } }
namespace Android.Support.V7.Widget { public class DialogTitle { } public class RecyclerView { } }
namespace Java.IO
{
    public class File { }
    public class IOException : Exception { public IOException(string message) : base(message) { } }
}

namespace Android.Net
{
    public class Uri
    {
        readonly string uri;
        Uri(string uri) => this.uri = uri;
        public static Uri Parse(string uriString) => new Uri(uriString);
        public override string ToString() => uri;
    }
}

namespace Android.OS
{
    public class Bundle { }
    public class Environment { }

    public class Handler : Java.Lang.Object
    {
        public bool PostDelayed(Action action, long delayMillis)
        {
            Device.Post(delayMillis, action, this);
            return true;
        }
        /// <summary>
        /// The token is ignored and all work posted through this handler is removed, whereas
        /// Android removes everything only for a null token and otherwise just the callbacks and
        /// messages whose token matches.
        /// </summary>
        public void RemoveCallbacksAndMessages(Java.Lang.Object token) => Device.Remove(this);
    }

    public abstract class AsyncTask : Java.Lang.Object
    {
        protected abstract Java.Lang.Object DoInBackground(params Java.Lang.Object[] @params);
        public AsyncTask Execute(params Java.Lang.Object[] @params)
        {
            // Runs DoInBackground alone and drops its result, with no OnPostExecute, and a second
            // Execute simply runs it again, whereas Android throws IllegalStateException.
            Device.Background(() => DoInBackground(@params));
            return this;
        }
    }
}

namespace Android.Runtime
{
    [AttributeUsage(AttributeTargets.Parameter | AttributeTargets.ReturnValue)]
    public sealed class GeneratedEnumAttribute : Attribute { }

    public class RaiseThrowableEventArgs : EventArgs
    {
        public RaiseThrowableEventArgs(Exception exception) => Exception = exception;
        public Exception Exception { get; }
        public bool Handled { get; set; }
    }

    public static class AndroidEnvironment
    {
        public static event EventHandler<RaiseThrowableEventArgs> UnhandledExceptionRaiser;
        /// <summary>An exception that no handler marks handled ends the app, as on a device.</summary>
        internal static void Raise(Exception exception)
        {
            var args = new RaiseThrowableEventArgs(exception);
            UnhandledExceptionRaiser?.Invoke(null, args);
            if (!args.Handled) ExceptionDispatchInfo.Throw(exception);
        }
    }
}

namespace Android.Text
{
    public static class TextUtils
    {
        public static bool IsEmpty(string text) => string.IsNullOrEmpty(text);
    }
}

namespace Android.Util
{
    public static class Log
    {
        public static int Error(string tag, string msg)
        {
            // Returns a fixed 0, whereas Android's Log.Error returns the number of bytes written.
            Device.Show($"E/{tag}: {msg}");
            return 0;
        }
    }
}

namespace Android.Views
{
    public enum ViewStates { Visible = 0, Invisible = 4, Gone = 8 }
    public enum WindowManagerFlags { Fullscreen = 0x400 }
    public class InputEvent { }

    public class Window
    {
        public WindowManagerFlags Flags { get; private set; }
        public void AddFlags(WindowManagerFlags flags) => Flags |= flags;
    }

    public class View : Java.Lang.Object
    {
        public const int NoId = -1;
        public int Id { get; set; } = NoId;
        public ViewStates Visibility { get; set; }
        public ViewGroup.LayoutParams LayoutParameters { get; set; }
        public event EventHandler Click;
        public bool PerformClick()
        {
            Click?.Invoke(this, EventArgs.Empty);
            return Click != null;
        }
        /// <summary>
        /// Has an empty body, whereas Android stores the padding and lays the view out again.
        /// </summary>
        public void SetPadding(int left, int top, int right, int bottom) { }
        /// <summary>An id that the tree does not hold throws, as a missing resource does.</summary>
        public View FindViewById(int id) => Find(id) ?? throw new KeyNotFoundException($"Resources.NotFoundException: no view {Resources.Name("Id", id)}");
        public T FindViewById<T>(int id) where T : View => (T)FindViewById(id);
        internal virtual View Find(int id) => Id == id ? this : null;
    }

    public class ViewGroup : View
    {
        internal readonly List<View> Children = new List<View>();
        internal override View Find(int id) => base.Find(id) ?? Children.Select(c => c.Find(id)).FirstOrDefault(v => v != null);
        public class LayoutParams { }
    }

    /// <summary>Makes one stub view per element of Resources/layout/NAME.xml, by its last name part.</summary>
    public class LayoutInflater
    {
        static readonly XNamespace android = "http://schemas.android.com/apk/res/android", app = "http://schemas.android.com/apk/res-auto";

        public View Inflate(int resource, ViewGroup root) => Inflate(resource, root, root != null);
        public View Inflate(int resource, ViewGroup root, bool attachToRoot)
        {
            var view = Make(XDocument.Load(Resources.File("layout", Resources.Name("Layout", resource))).Root);
            if (!attachToRoot) return view;
            root.Children.Add(view);
            return root;
        }

        static View Make(XElement element)
        {
            string name = element.Name.LocalName.Split('.').Last();
            var type = typeof(View).Assembly.GetTypes().SingleOrDefault(t => t.Name == name && typeof(View).IsAssignableFrom(t))
                ?? throw new InvalidOperationException("InflateException: no view class " + element.Name.LocalName);
            var view = (View)Activator.CreateInstance(type);
            view.Id = Resources.Id((string)element.Attribute(android + "id"));
            foreach (var child in element.Elements())
            {
                var childView = Make(child);
                if (view is CoordinatorLayout)
                    childView.LayoutParameters = new CoordinatorLayout.LayoutParams { AnchorId = Resources.Id((string)child.Attribute(app + "layout_anchor")) };
                ((ViewGroup)view).Children.Add(childView);
            }
            return view;
        }
    }
}

namespace Android.Widget
{
    public enum ToastLength { Short, Long }

    public class Toast
    {
        string text;
        /// <summary>
        /// The context and duration are ignored, and Show prints the text instead of showing it on
        /// screen for a short or long time as Android does.
        /// </summary>
        public static Toast MakeText(Context context, string text, ToastLength duration) => new Toast { text = text };
        public void Show() => Device.Show("Toast: " + text);
    }

    public class LinearLayout : ViewGroup { }
    public class ProgressBar : View { }

    public class TextView : View
    {
        public string Text { get; set; }
    }

    public class ImageView : View
    {
        /// <summary>The file of the drawable shown.</summary>
        public string Picture { get; private set; }
        public void SetImageResource(int resId) => Picture = Path.GetFileName(Resources.File("drawable", Resources.Name("Drawable", resId)));
        /// <summary>
        /// Has an empty body, so the picture is not cropped as Android's CenterCrop would crop it.
        /// </summary>
        public void SetScaleType(ScaleType scaleType) { }
        public sealed class ScaleType
        {
            public static readonly ScaleType CenterCrop = new ScaleType();
        }
    }

    public abstract class BaseAdapter : Java.Lang.Object
    {
        public abstract int Count { get; }
        public abstract long GetItemId(int position);
        public abstract View GetView(int position, View convertView, ViewGroup parent);
    }

    public abstract class BaseAdapter<T> : BaseAdapter
    {
        public abstract T this[int position] { get; }
    }

    public class AdapterView : ViewGroup
    {
        public event EventHandler<ItemClickEventArgs> ItemClick;
        public bool PerformItemClick(View view, int position, long id)
        {
            ItemClick?.Invoke(this, new ItemClickEventArgs(position));
            return ItemClick != null;
        }
        public class ItemClickEventArgs : EventArgs
        {
            public ItemClickEventArgs(int position) => Position = position;
            public int Position { get; }
        }
    }

    public class ListView : AdapterView
    {
        public BaseAdapter Adapter { get; set; }
    }
}

namespace Android.Support.V7.App
{
    public class ActionBar
    {
        public bool IsShowing { get; private set; } = true;
        public void Hide() => IsShowing = false;
    }

    public class AppCompatActivity : Activity
    {
        public ActionBar SupportActionBar { get; } = new ActionBar();
    }
}

namespace Android.Support.Design.Widget
{
    public class FloatingActionButton : View { }

    public class CoordinatorLayout : ViewGroup
    {
        public new class LayoutParams : ViewGroup.LayoutParams
        {
            public int AnchorId { get; set; }
        }
    }
}

namespace Android.Webkit
{
    [AttributeUsage(AttributeTargets.Method)]
    public sealed class JavascriptInterfaceAttribute : Attribute { }

    public enum ClientError { HostLookup = -2 }

    public class WebSettings
    {
        public bool JavaScriptEnabled { get; set; }
        public bool DomStorageEnabled { get; set; }
        public bool AllowFileAccess { get; set; }
        public bool AllowContentAccess { get; set; }
    }

    public class WebChromeClient : Java.Lang.Object { }

    public interface IWebResourceRequest
    {
        Android.Net.Uri Url { get; }
    }

    class WebResourceRequest : IWebResourceRequest
    {
        public WebResourceRequest(string url) => Url = Android.Net.Uri.Parse(url);
        public Android.Net.Uri Url { get; }
    }

    public class WebResourceResponse : Java.Lang.Object
    {
        public WebResourceResponse(string mimeType, string encoding, Stream data)
        {
            MimeType = mimeType;
            Encoding = encoding;
            Data = data;
        }
        public string MimeType { get; }
        public string Encoding { get; }
        public Stream Data { get; }
    }

    public class WebViewClient : Java.Lang.Object
    {
        public virtual void OnPageStarted(WebView view, string url, Android.Graphics.Bitmap favicon) { }
        public virtual void OnPageFinished(WebView view, string url) { }
        public virtual void OnLoadResource(WebView view, string url) { }
        public virtual void OnUnhandledInputEvent(WebView view, InputEvent e) { }
        public virtual void OnReceivedError(WebView view, [GeneratedEnum] ClientError errorCode, string description, string failingUrl) { }
        public virtual bool ShouldOverrideUrlLoading(WebView view, string url) => false;
        public virtual WebResourceResponse ShouldInterceptRequest(WebView view, string url) => null;
        /// <summary>Hands on to the string overload, as Android's does.</summary>
        public virtual WebResourceResponse ShouldInterceptRequest(WebView view, IWebResourceRequest request) => ShouldInterceptRequest(view, request.Url.ToString());
    }

    /// <summary>
    /// Keeps its settings, clients and script interfaces and fetches nothing. The host's calls
    /// stand for what a page does: request a resource, follow a link, fail, call a script interface.
    /// </summary>
    public class WebView : View
    {
        readonly Dictionary<string, Java.Lang.Object> interfaces = new Dictionary<string, Java.Lang.Object>();
        public WebSettings Settings { get; } = new WebSettings();
        public WebViewClient WebViewClient { get; private set; } = new WebViewClient();
        public WebChromeClient WebChromeClient { get; private set; }
        public string Url { get; private set; }
        /// <summary>The scripts run by javascript: URLs.</summary>
        public List<string> Scripts { get; } = new List<string>();

        public void SetWebViewClient(WebViewClient client) => WebViewClient = client;
        public void SetWebChromeClient(WebChromeClient client) => WebChromeClient = client;
        public void AddJavascriptInterface(Java.Lang.Object obj, string interfaceName) => interfaces[interfaceName] = obj;

        public void LoadUrl(string url)
        {
            if (url.StartsWith("javascript:"))
            {
                Scripts.Add(url.Substring("javascript:".Length));
                return;
            }
            Device.Post(0, () =>
            {
                Url = url;
                WebViewClient.OnPageStarted(this, url, null);
                WebViewClient.ShouldInterceptRequest(this, new WebResourceRequest(url));
                WebViewClient.OnPageFinished(this, url);
            }, this);
        }

        public WebResourceResponse RequestResource(string url) => WebViewClient.ShouldInterceptRequest(this, new WebResourceRequest(url));
        public void FollowLink(string url)
        {
            if (!WebViewClient.ShouldOverrideUrlLoading(this, url)) LoadUrl(url);
        }
        public void FailLoad(string url) => WebViewClient.OnReceivedError(this, ClientError.HostLookup, "net::ERR_NAME_NOT_RESOLVED", url);
        /// <summary>Calls the exported method of a script interface on a background thread, as a page script does.</summary>
        public void CallScript(string interfaceName, string method)
        {
            var obj = interfaces[interfaceName];
            var target = obj.GetType().GetMethods().Single(m => m.IsDefined(typeof(JavascriptInterfaceAttribute)) && m.GetCustomAttribute<ExportAttribute>()?.Name == method);
            Task.Run(() => target.Invoke(obj, null)).Wait();
        }
    }
}

namespace Java.Interop
{
    [AttributeUsage(AttributeTargets.Method)]
    public sealed class ExportAttribute : Attribute
    {
        public ExportAttribute(string name) => Name = name;
        public string Name { get; }
    }
}

namespace Java.Lang
{
    public class Object : IDisposable
    {
        public bool IsDisposed { get; private set; }
        public void Dispose() => IsDisposed = true;
    }
}
