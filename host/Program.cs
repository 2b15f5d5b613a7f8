// The start: does Android's part for MainActivity on the stand-in device, and no more. The
// stand-ins print what the device shows; this prints what the screen holds.
using System;
using Android;
using Android.App;
using Android.Gms.Ads;
using Android.Webkit;
using Android.Widget;
using WormsZone;

// Creates and resumes MainActivity and lets the device run the work that is already due. Unless
// the activity has finished, it then prints the page, banner and fab state and checks each
// command-line URL against the page's interception, where a null response counts as let through.
// Next it opens the fab's dialog, prints each row, picks the first row, triggers play through the
// page's script interface and runs the clock for one minute. Last, it pauses and destroys the
// activity.
var activity = new MainActivity();
activity.PerformCreate(null);
activity.PerformResume();
// With zero milliseconds only work due now runs, such as the page load that LoadUrl posts.
Device.Run();
if (!activity.IsFinishing)
{
    var page = activity.FindViewById<WebView>(Resource.Id.wvMain);
    Console.WriteLine($"{activity.Title}: page {page.Url} {page.Visibility}, spinner {MainActivity.spinner.Visibility}");
    page.Scripts.ForEach(script => Console.WriteLine("Script run: " + script));
    Console.WriteLine($"Banner loaded: {activity.FindViewById<AdView>(Resource.Id.av).IsLoaded}, fab {MainActivity.fab.Visibility}");
    foreach (var url in args)
        Console.WriteLine($"{url}: {(page.RequestResource(url) == null ? "let through" : "answered with an empty body")}");
    MainActivity.fab.PerformClick();
    var list = Dialog.Shown.FindViewById<ListView>(Resource.Id.mylistview_listview);
    for (int position = 0; position < list.Adapter.Count; position++)
    {
        var row = list.Adapter.GetView(position, null, list);
        Console.WriteLine($"  {row.FindViewById<TextView>(Resource.Id.txtname).Text}: {row.FindViewById<ImageView>(Resource.Id.iconapp).Picture}");
    }
    list.PerformItemClick(null, 0, 0);
    page.CallScript("Android", "clickPlay");
    Device.Run(60 * 1000);
}
activity.PerformPause();
activity.PerformDestroy();
