/*
 * Hosts a shop website inside a web view and manages its loading, offline and exit behaviour. The
 * constructor sets the start page and wires the reload button. Each navigation hides the web view
 * behind a loading indicator. When it finishes, the page is either shown and trimmed by injected
 * scripts, or replaced by an offline message with a reload button. Links that begin with tel: are
 * passed to the phone dialer.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Plugin.Connectivity;
using Plugin.Messaging;


namespace App
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class home : ContentPage
    {

        public home()
        {
            InitializeComponent();
            Broswer.Source = "https://www.shop.example/";
            reloadbtn.Clicked += OnButtonreloadbtn;
        }

        /// <summary>
        /// Both branches return true, so the platform's default back handling never runs. Web
        /// history is walked first, and the exit prompt appears only when there is no page to go
        /// back to.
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
                    {
                        System.Diagnostics.Process.GetCurrentProcess().CloseMainWindow();
                    }
                });
                return true;
            }
        }

        /// <summary>
        /// Resets the page to a loading state on every navigation; webOnEndNavigating later decides
        /// what becomes visible.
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
            // When the device is offline, the web view stays hidden and the loading indicator
            // stays on beneath the offline message and reload button.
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

                // These scripts strip the footer sidebars, the main navigation, the n2_clear
                // elements, and the second heading and paragraph of the article.
                Broswer.Eval("{ const elements = document.getElementsByClassName(\"container footer-sidebars \"); while (elements.length > 0) elements[0].remove(); }");
                Broswer.Eval("{ const navs = document.getElementsByClassName(\"main-navigation\"); while (navs.length > 0) navs[0].remove(); }");
                Broswer.Eval("{ const clears = document.getElementsByClassName(\"n2_clear\"); while (clears.length > 0) clears[0].remove(); }");
                Broswer.Eval("{ const heading = document.evaluate('/html/body/div[1]/div/div/div/main/article/div/h2[2]', document, null, XPathResult.FIRST_ORDERED_NODE_TYPE, null).singleNodeValue;heading.remove(); }");
                Broswer.Eval("{ const paragraph = document.evaluate('/html/body/div[1]/div/div/div/main/article/div/p[2]', document, null, XPathResult.FIRST_ORDERED_NODE_TYPE, null).singleNodeValue;paragraph.remove(); }");
                // Removing target="_blank" keeps links opening inside this web view.
                Broswer.Eval("Array.from(document.querySelectorAll('a[target=\"_blank\"]')).forEach(link => link.removeAttribute('target')); ");
                // The number after the last '/' is the dial target. For "tel:021-555" there is no
                // '/', so index is -1 and number is "021-555". The "tel:" prefix is stripped in case it
                // survives the cut.
                var index = s.Url.LastIndexOf('/');
                string number = s.Url.Substring(index + 1).Replace("tel:", "");
                bool hasDkp = number.Contains("dkp");
                bool tel = s.Url.StartsWith("tel:", StringComparison.OrdinalIgnoreCase);
                if (!tel || number == "" || hasDkp)
                {
                    return;
                }
                var phoneDialer = CrossMessaging.Current.PhoneDialer;
                if (phoneDialer.CanMakePhoneCall)
                {
                    phoneDialer.MakePhoneCall(number);
                    // Resets the web view to the start page after a call is placed.
                    Broswer.Source = "https://www.shop.example/";
                }

            }
        }

        /// <summary>
        /// A click while offline does nothing, so the offline message and reload button stay
        /// visible.
        /// </summary>
        private async void OnButtonreloadbtn(object sender, EventArgs e)
        {
            if (CrossConnectivity.Current.IsConnected)
            {
                Broswer.Reload();
            }
        }



    }
}
