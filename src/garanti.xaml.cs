/*
 * A Xamarin.Forms page shows a fixed web address in a WebView. Around each navigation it toggles a
 * loading indicator, a no-internet label and a reload button. After a page loads online, it strips
 * page elements with injected JavaScript and passes tel: links to the device phone dialer. The
 * back button walks the web history first and then asks before closing the app.
 */
using Lottie.Forms;
using Plugin.Connectivity;
using Plugin.Messaging;
using System;
using System.Diagnostics;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace App
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class garanti : ContentPage
    {
        public garanti()
        {
            InitializeComponent();
            // The same start address is loaded again after a phone call is placed.
            Broswer.Source = "https://www.warranty-shop.example/guarantee/";
            reloadbtn.Clicked += OnButtonreloadbtn;
        }
        /// <summary>
        /// Every back press returns true, so the page handles it itself: it goes back in web
        /// history if it can, otherwise it shows a confirmation alert on the main thread.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {

            if (Broswer.CanGoBack)
            {
                Broswer.GoBack();
                return true;
            }
            else
            {
                Device.BeginInvokeOnMainThread(async () =>
                {
                    var exit = await DisplayAlert("خروج", "آیا میخواهید خارج شوید ؟", "بله", "خیر").ConfigureAwait(false);
                    if (exit)
                        Process.GetCurrentProcess().CloseMainWindow();
                });
                return true;
            }
        }
        /// <summary>
        /// While a navigation is in progress, only the loading indicator stays visible.
        /// </summary>
        private void webOnNavigating(object sender, WebNavigatingEventArgs s)
        {
            labelnointernet.IsVisible = false;
            reloadbtn.IsVisible = false;
            loading.IsVisible = true;
            Broswer.IsVisible = false;
        }
        private void webOnEndNavigating(object sender, WebNavigatedEventArgs s)
        {
            // Connectivity is checked only once navigation ends; when offline, the label and
            // reload button appear and the web view stays hidden.
            if (!CrossConnectivity.Current.IsConnected)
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
                // Each script removes elements by class name or by a fixed XPath, and the braces
                // give each const its own block scope. The last script strips target="_blank" so
                // links stay in this view.
                Broswer.Eval("{ const elements = document.getElementsByClassName(\"container footer-sidebars \"); while (elements.length > 0) elements[0].remove(); }");
                Broswer.Eval("{ const navs = document.getElementsByClassName(\"main-navigation\"); while (navs.length > 0) navs[0].remove(); }");
                Broswer.Eval("{ const clears = document.getElementsByClassName(\"n2_clear\"); while (clears.length > 0) clears[0].remove(); }");
                Broswer.Eval("{ const heading = document.evaluate('/html/body/div[1]/div/div/div/main/article/div/h2[2]', document, null, XPathResult.FIRST_ORDERED_NODE_TYPE, null).singleNodeValue;heading.remove(); }");
                Broswer.Eval("{ const paragraph = document.evaluate('/html/body/div[1]/div/div/div/main/article/div/p[2]', document, null, XPathResult.FIRST_ORDERED_NODE_TYPE, null).singleNodeValue;paragraph.remove(); }");
                Broswer.Eval("Array.from(document.querySelectorAll('a[target=\"_blank\"]')).forEach(link => link.removeAttribute('target')); ");
                // For a tel: address, the text after the last '/' is taken as a phone number once
                // "tel:" is stripped; any other address, or one ending in '/', returns early.
                int index = s.Url.LastIndexOf('/');
                // Example: "tel:0123" has no '/', so index is -1, Substring(0) keeps the whole
                // address, and the Replace leaves "0123".
                string number = s.Url.Substring(index + 1).Replace("tel:", "");
                bool hasDkp = number.Contains("dkp");
                if (!s.Url.StartsWith("tel:", StringComparison.OrdinalIgnoreCase) | number == "" | hasDkp)
                {
                    return;
                }
                var phoneDialer = CrossMessaging.Current.PhoneDialer;
                if (phoneDialer.CanMakePhoneCall)
                {
                    phoneDialer.MakePhoneCall(number);
                    Broswer.Source = "https://www.warranty-shop.example/guarantee/";
                }
            }
        }
        private async void OnButtonreloadbtn(object sender, EventArgs e)
        {
            // While offline the button does nothing.
            if (CrossConnectivity.Current.IsConnected)
            {
                Broswer.Reload();
            }
        }
    }
}
