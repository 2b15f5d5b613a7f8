/*
 * A plain data item for one listed app: its display name, a drawable resource id for its icon, and
 * the URL opened when it is tapped.
 */
using System;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Android.Graphics;
using Android.Views.InputMethods;
using System.Timers;
using Android.Util;
using Uri = Android.Net.Uri;


namespace WormsZone
{
    public class App
    {
        public string Name { get; set; }
        public int Image { get; set; }
        public string UrlApp { get; set; }
    }
}
