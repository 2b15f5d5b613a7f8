/*
 * Checks how the game WebView's client answers resource requests, decides link navigation and
 * reacts to a failed load, on a page built by MainActivityTests.Start. Answer turns a response
 * into "mime:body", or "passed" when the client returns null and lets the WebView fetch normally.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Android;
using Android.Views;
using Android.Webkit;
using WormsZone;
using Xunit;

namespace Tests
{
    public class WebViewClientTests
    {
        static WebView Page() => MainActivityTests.Start().FindViewById<WebView>(Resource.Id.wvMain);

        static string Answer(WebResourceResponse response) =>
            response == null ? "passed" : response.MimeType + ":" + new StreamReader(response.Data).ReadToEnd();

        [Fact]
        public void AdvertHostsAndTheThemeTrackAreAnsweredEmpty()
        {
            var page = Page();
            Assert.Equal("text/plain:", Answer(page.RequestResource("https://doubleclick.net/ad.js")));
            Assert.Equal("text/plain:", Answer(page.RequestResource("https://ad.doubleclick.net/x")));
            // The same host is asked again to show that a second lookup gives the same answer.
            Assert.Equal("text/plain:", Answer(page.RequestResource("https://ad.doubleclick.net/x")));
            Assert.Equal("passed", Answer(page.RequestResource("https://example.org/")));
            Assert.Equal("passed", Answer(page.RequestResource("https://example.org/")));
            // A track under the game's own URL is blocked even though its host is not an advert
            // host.
            Assert.Equal("text/plain:", Answer(page.RequestResource(page.Url + "assets/sounds/theme3.mp3")));
        }

        [Fact]
        public void HostsWithNoDotAndUrlsThatAreNotHttpAreNeverAdverts()
        {
            MainActivityTests.Start();
            // Reflection reaches the private host set, and the finally block removes the added
            // entry so later tests see the set unchanged.
            var hosts = (ISet<string>)typeof(AdBlocker).GetField("AD_HOSTS", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            hosts.Add("localhost");
            try
            {
                // The listed host has no dot, and it must still not count as an advert.
                Assert.False(AdBlocker.isAd("http://localhost/ad"));
                Assert.False(AdBlocker.isAd("ftp://ad.doubleclick.net/x"));
                // With no scheme, even a listed host is not an advert.
                Assert.False(AdBlocker.isAd("ad.doubleclick.net"));
            }
            finally { hosts.Remove("localhost"); }
        }

        [Fact]
        public void LinksOpenInTheWebViewButNeverThePrivacyPage()
        {
            var page = Page();
            string game = page.Url;
            // The privacy path resolves against the game's host, and following it must leave the
            // page on the game URL.
            page.FollowLink(new Uri(new Uri(game), "/privacy").ToString());
            Device.Run();
            Assert.Equal(game, page.Url);
            page.FollowLink("https://example.org/news");
            Device.Run();
            Assert.Equal("https://example.org/news", page.Url);
        }

        [Fact]
        public void AFailedLoadHidesTheWebView()
        {
            var page = Page();
            // Failing the main URL's load must hide the whole WebView.
            page.FailLoad(page.Url);
            Assert.Equal(ViewStates.Gone, page.Visibility);
        }
    }
}
