// Stands in for Xamarin.Android (Mono.Android): the Android host types the game names.
// Activity's Perform*/DispatchActivityResult are the host's entry points (Android's framework
// drives an activity's lifecycle this way); the launcher and the Host class call them.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Views;

namespace Android.App
{
    public class Activity : Context
    {
        protected virtual void OnCreate(Bundle savedInstanceState) { }
        protected virtual void OnResume() { }
        protected virtual void OnPause() { }
        protected virtual void OnDestroy() { }
        protected virtual void OnActivityResult(int requestCode, Result resultCode, Intent data) { }

        public void SetContentView(View view) { }

        // No browser here: say what would be opened.
        public void StartActivity(Intent intent)
        {
            Console.WriteLine("Activity: open " + intent.Data);
        }

        public void PerformCreate(Bundle savedInstanceState) { OnCreate(savedInstanceState); }
        public void PerformResume() { OnResume(); }
        public void PerformPause() { OnPause(); }
        public void PerformDestroy() { OnDestroy(); }
        public void DispatchActivityResult(int requestCode, Result resultCode, Intent data) { OnActivityResult(requestCode, resultCode, data); }
    }

    public enum Result { Canceled = 0, Ok = -1, FirstUser = 1 }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public string Label, Icon, Theme;
        public bool MainLauncher, AlwaysRetainTaskState;
        public LaunchMode LaunchMode;
        public ScreenOrientation ScreenOrientation;
        public ConfigChanges ConfigurationChanges;
    }
}

namespace Android.Content
{
    public class Context { }

    public class Intent
    {
        public const string ActionView = "android.intent.action.VIEW";
        readonly Dictionary<string, string> extras = new Dictionary<string, string>();

        public Intent() { }
        public Intent(string action, Android.Net.Uri uri) { Action = action; Data = uri; }

        public string Action { get; set; }
        public Android.Net.Uri Data { get; set; }

        public Intent PutExtra(string name, string value) { extras[name] = value; return this; }
        public string GetStringExtra(string name) { string v; extras.TryGetValue(name, out v); return v; }
    }
}

namespace Android.Content.PM
{
    public enum LaunchMode { Multiple, SingleTop, SingleTask, SingleInstance }
    public enum ScreenOrientation { Unspecified = -1, Landscape = 0, Portrait = 1, SensorLandscape = 6 }
    [Flags]
    public enum ConfigChanges { Keyboard = 0x10, KeyboardHidden = 0x20, Orientation = 0x80, ScreenSize = 0x400 }
}

namespace Android.OS
{
    public class Bundle { }
}

namespace Android.Net
{
    public class Uri
    {
        string text;
        public static Uri Parse(string uriString) { return new Uri { text = uriString }; }
        public override string ToString() { return text; }
    }
}

namespace Android.Views
{
    public class View { }
}

namespace Android.Widget
{
    public class RelativeLayout : View { }
    public class Button : View { }
}

namespace Android.Runtime
{
    public static class ResourceIdManager
    {
        // Xamarin copies the app's resource ids into its libraries' Resource classes here; nothing reads them off Android.
        public static void UpdateIdValues() { }
    }
}

// Namespaces the game names only in a using directive.
namespace Android.Animation { class Marker { } }
namespace Android.Provider { class Marker { } }
namespace Android.Service { class Marker { } }
namespace Xamarin.GooglePlayServices { class Marker { } }
