/*
 * Shows a dialog that lists a fixed set of apps, built in the constructor, through a ListView
 * whose adapter reads that same list. Tapping a row opens the row's URL with an ActionView intent
 * started from the application context. The adapter inflates a row layout only when no recycled
 * view is passed in. It then fills in the row's name and icon.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Android.Webkit;
using static Android.Support.V4.Content.ContextCompat;

namespace WormsZone
{
    [Obsolete]
    public class AppsFragment : DialogFragment
    {
        ListView lv;
        List<App> apps;
        public AppsFragment()
        {
            apps = new List<App>();
            // The order here is the display order; click positions index straight into this list.
            apps.Add(new App() { Name = "Super Onion Boy", Image = Resource.Drawable.s1, UrlApp = "https://play.google.com/store/apps/details?id=com.alvivik.SuperOnionBoy" });
            apps.Add(new App() { Name = "FireBoy & WaterGirl 1", Image = Resource.Drawable.s4, UrlApp = "https://play.google.com/store/apps/details?id=com.alvivik.fireboywatergirl1" });
            apps.Add(new App() { Name = "Basketball Stars", Image = Resource.Drawable.s5, UrlApp = "https://play.google.com/store/apps/details?id=com.alvivik.basketballstars" });
            apps.Add(new App() { Name = "Tap Tap Shots", Image = Resource.Drawable.s6, UrlApp = "https://play.google.com/store/apps/details?id=com.alvivik.taptapshots" });
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            View view = inflater.Inflate(Resource.Layout.mylistview, container, false);
            this.Dialog.SetTitle("Apps");

            lv = view.FindViewById<ListView>(Resource.Id.mylistview_listview);
            lv.Adapter = new AppAdapter(this, apps);
            lv.ItemClick += Lv_ItemClick;
            return view;
        }

        private void Lv_ItemClick(object sender, AdapterView.ItemClickEventArgs e)
        {
            // e.Position matches the list index because the adapter maps each position one-to-one
            // to items.
            Intent intent = new Intent(Intent.ActionView, Android.Net.Uri.Parse(apps.ElementAt(e.Position).UrlApp));
            // NewTask is needed because the activity is started from the application context
            // rather than from an activity.
            intent.AddFlags(ActivityFlags.NewTask);
            Android.App.Application.Context.StartActivity(intent);

        }

        public class AppAdapter : BaseAdapter<App>
        {
            List<App> items;
            DialogFragment context;
            public AppAdapter(DialogFragment context, List<App> items)
            {
                this.context = context;
                this.items = items;
            }

            public override long GetItemId(int position)
            {
                // The row id is just the position, since items carry no ids of their own.
                return position;
            }
            public override App this[int position]
            {
                get { return items[position]; }
            }
            public override int Count
            {
                get { return items.Count; }
            }

            public override View GetView(int position, View convertView, ViewGroup parent)
            {
                App item = items[position];

                View view = convertView;
                if (view == null) // no view to re-use, create new
                    view = context.LayoutInflater.Inflate(Resource.Layout.items, null);
                // A recycled view still holds the previous row's data, so every field must be set
                // on every call.
                view.FindViewById<TextView>(Resource.Id.txtname).Text = item.Name;
                ImageView image =  view.FindViewById<ImageView>(Resource.Id.iconapp);
                image.SetScaleType(ImageView.ScaleType.CenterCrop);
                image.SetPadding(8, 8, 8, 8);
                image.SetImageResource(item.Image);

                return view;

            }


        }
    }
}
