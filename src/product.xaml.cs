/*
 * Shows a shop page in a WebView and swaps between a loading view, the page, and a no-internet
 * label with a reload button as navigation starts and ends. After each finished navigation,
 * injected scripts strip header, menu and footer elements and make new-tab links open in place,
 * and tel: URLs go to the phone dialer. The back button walks the WebView history before asking
 * whether to exit.
 */
using System;
using Xamarin.Forms;

using Plugin.Connectivity;

using Plugin.Messaging;

using Xamarin.Essentials;
using Xamarin.Forms.Xaml;


namespace App
{
    public partial class MainPage : ContentPage
    {
        public MainPage()
        {
            InitializeComponent();
            Broswer.Source = "https://www.shop.example/product-category/accessories/md/";
            reloadbtn.Clicked += OnButtonreloadbtn;
        }

        protected override bool OnBackButtonPressed()
        {
            

            // Both branches return true, so the system back action never runs and the app closes
            // only through the alert.
            if (Broswer.CanGoBack)
            {
                Broswer.GoBack();
                return true;
            }
            else
            {
                Device.BeginInvokeOnMainThread(async () =>
                {
                    bool exit = await DisplayAlert("خروج", "آیا میخواهید خارج شوید ؟", "بله", "خیر").ConfigureAwait(false);
                    if (exit)
                    {
                        System.Diagnostics.Process.GetCurrentProcess().CloseMainWindow();
                    }
                });
                return true;
            }

        }

        private void webOnNavigating(object sender, WebNavigatingEventArgs s)
        {
            // The WebView stays hidden from the start of a navigation until webOnEndNavigating
            // decides what to show.
            labelnointernet.IsVisible = false;
            reloadbtn.IsVisible = false;
            loading.IsVisible = true;
            Broswer.IsVisible = false;

        }

        private void webOnEndNavigating(object sender, WebNavigatedEventArgs s)
        {


            // When offline, the loading view stays visible under the label and reload button, and
            // no script runs.
            if (CrossConnectivity.Current.IsConnected == false)
            {
                labelnointernet.IsVisible = true;
                reloadbtn.IsVisible = true;
                loading.IsVisible = true;
                Broswer.IsVisible = false;
            }
            else
            {
                 labelnointernet.IsVisible = false;
                reloadbtn.IsVisible = false;
                loading.IsVisible = false;
                Broswer.IsVisible = true;

                // The class lists are live collections, so removing elements[0] shrinks them and
                // the loop ends once none are left. A class string with spaces matches only
                // elements carrying all of those classes. These scripts run after every finished
                // navigation; each is a block, so its const can be declared again in the same page.
                Broswer.Eval("{ const elements = document.getElementsByClassName(\"container footer-sidebars \"); while (elements.length > 0) elements[0].remove(); }");
                Broswer.Eval("{ const menus = document.getElementsByClassName(\"main-navigation\"); while (menus.length > 0) menus[0].remove(); }");
                Broswer.Eval("{ const headers = document.getElementsByClassName(\"container header-contents left-toggle\"); while (headers.length > 0) headers[0].remove(); }");
                Broswer.Eval("Array.from(document.querySelectorAll('a[target=\"_blank\"]')).forEach(link => link.removeAttribute('target')); ");

                var text = s.Url;

                // Any URL that is null or does not start with tel: ends here, after the page
                // cleanup has run.
                if (text == null || !text.StartsWith("tel:", StringComparison.OrdinalIgnoreCase)) return;

                // Keeps the text after the last slash, then drops the scheme: "tel:0123" has no
                // slash, so index is -1 and Substring(0) gives "0123" after Replace.
                int index = text.LastIndexOf('/');
                string number = text.Substring(index + 1).Replace("tel:", "");


                bool hasDkp = number.Contains("dkp");
                // An empty number or one containing dkp is not dialed.
                if (number == "" || hasDkp) return;
                var phoneDial = CrossMessaging.Current.PhoneDialer;


                if (phoneDial.CanMakePhoneCall)
                {
                    phoneDial.MakePhoneCall(number);
                    // After dialing, the WebView goes back to the starting category page.
                    Broswer.Source = "https://www.shop.example/product-category/accessories/md/";
                }
            }

        }

        private async void OnButtonreloadbtn(object sender, EventArgs e)
        {

            // When offline, the click does nothing, and the label and button stay as they are.
            if (CrossConnectivity.Current.IsConnected)
            {
                
                Broswer.Reload();
            }

        }

    }
}
