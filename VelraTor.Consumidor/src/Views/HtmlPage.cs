/*
 * Builds a full-screen web view whose source is bound to HtmlSource on an HtmlBasedViewModel
 * created from the page argument.
 */
using VelraTor.Consumidor.Controls;
using VelraTor.Consumidor.ViewModels;
using System;
using Xamarin.Forms;

namespace VelraTor.Consumidor.Views
{
    public class HtmlPage : ContentPage
    {
        public HtmlPage(string page)
        {
            var browser = new AboutWebView
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };

            browser.SetBinding(WebView.SourceProperty, "HtmlSource");

            browser.Navigating += (sender, e) =>
            {
                // Any URL containing "http" or "mailto" is cancelled inside the view and handed to
                // the device to open; every other URL loads in the view.
                if (e.Url.Contains("http") || e.Url.Contains("mailto"))
                {
                    e.Cancel = true;
                    Device.OpenUri(new Uri(e.Url));
                }
                else
                {
                    e.Cancel = false;
                }
            };
            Content = browser;

            BindingContext = new HtmlBasedViewModel(page);
        }
    }
}
