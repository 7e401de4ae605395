using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Lottie.Forms;
using static Lottie.Forms.AnimationView;
using Plugin.Messaging;
using Plugin.Connectivity;
using System.Threading.Tasks;

namespace App
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class contactus : ContentPage
    {
        public contactus()
        {
            InitializeComponent();
            Broswer.Source = "https://www.contact-site.example/contact/";
            reloadbtn.Clicked += OnButtonreloadbtn;

        }
        protected override bool OnBackButtonPressed()
        {
            //if user can go back a page in the webview
            if (Broswer.CanGoBack)
            {
                //go back a page
                Broswer.GoBack();
                return true;
            }
            //execute your custom code, for example a message box asking if
            //the user really wants to exit the application
            else
            {
                // The back press has to return synchronously, so the exit prompt is queued, and
                // true is returned at once to keep the page open while the user decides.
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
        /// Every navigation, including a reload, hides the page and any offline notice until the
        /// Navigated handler decides what to show.
        /// </summary>
        void webOnNavigating(object sender, WebNavigatingEventArgs s)
        {

            labelnointernet.IsVisible = false;
            reloadbtn.IsVisible = false;
            loading.IsVisible = true;
            Broswer.IsVisible = false;
        }

        void webOnEndNavigating(object sender, WebNavigatedEventArgs s)
        {
            // When offline, the loading frame stays up and shows the error text and the retry
            // button.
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

                // These scripts run only after a connected navigation has finished, since the
                // elements exist only once the page has loaded.
                Broswer.Eval("{ const elements = document.getElementsByClassName(\"container footer-sidebars \"); while (elements.length > 0) elements[0].remove(); }");
                Broswer.Eval("{ const removedA = document.getElementById(\"menu-item-7395\").remove(); }");
                Broswer.Eval("{ const removedB = document.getElementById(\"menu-item-7396\").remove(); }");
                Broswer.Eval("{ const removedC = document.getElementById(\"menu-item-7920\").remove(); }");
                Broswer.Eval("{ const removedD = document.getElementById(\"menu-item-7401\").remove(); }");
                Broswer.Eval("{ const removedE = document.getElementById(\"menu-item-8208\").remove(); }");
                Broswer.Eval("{ const removedF = document.getElementById(\"menu-item-8189\").remove(); }");
                Broswer.Eval("{ const branding = document.getElementsByClassName(\"site-branding tagline-position-below\"); while (branding.length > 0) branding[0].remove(); }");
                // Removing target="_blank" keeps these links inside this WebView.
                Broswer.Eval("Array.from(document.querySelectorAll('a[target=\"_blank\"]')).forEach(link => link.removeAttribute('target')); ");
                // For a tel: address, everything after the last '/' with "tel:" removed counts as a
                // phone number. For "tel:021555" the text after the slash is the same string, and
                // 021555 is left.
                var index = s.Url.LastIndexOf('/');
                var number = s.Url.Substring(index + 1).Replace("tel:", "");
                var hasDkp = number.Contains("dkp");
                // Any other address, an empty tail, as from a URL ending in '/', or a tail
                // containing "dkp", stops here without dialing. The non-short-circuit '|' evaluates
                // every side, which is harmless because all are plain bools.
                if (!s.Url.StartsWith("tel:", StringComparison.OrdinalIgnoreCase) | number == "" | hasDkp)
                {
                    return;
                }
                var phoneDialer = CrossMessaging.Current.PhoneDialer;
                if (phoneDialer.CanMakePhoneCall)
                {
                    phoneDialer.MakePhoneCall(number);
                    // After dialing, the contact page is loaded again so the view leaves the tel:
                    // address.
                    Broswer.Source = "https://www.contact-site.example/contact/";
                }



            }
        }
        async void OnButtonreloadbtn(object sender, EventArgs e)
        {
            // When still offline the tap is ignored, so the notice stays as it is.
            if (CrossConnectivity.Current.IsConnected == false)
            {
                return;
            }
            else
            {
                Broswer.Reload();
            }
        }

    }
}
