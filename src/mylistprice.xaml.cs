/*
 * Page that offers buttons for opening two price-list PDFs and for reaching contact channels. The
 * constructor attaches a handler to each button. The PDF handlers call a download helper that
 * caches the file in the app data directory, then pass the local path to the system file viewer.
 * The other handlers open web links or start a phone call, and the back button is intercepted to
 * ask for confirmation before closing.
 */
namespace App {
    using System;
    using System.Diagnostics;
    using System.IO;
    using System.Threading.Tasks;
    using Plugin.Messaging;
    using Xamarin.Essentials;
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;
    
    
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class mylistprice : ContentPage {
        
        /// <summary>
        /// Handlers are attached after InitializeComponent because that call creates the named XAML
        /// buttons; before it those fields are still null.
        /// </summary>
        public mylistprice() {
            this.InitializeComponent();
            this.priceasan.Clicked += OnButtonpriceasan;
            this.pricemd.Clicked += OnButtonpricemd;
            this.Whatsappbtn.Clicked += OnButtonWhatsappbtn;
            this.Instagrambtn.Clicked += OnButtonInstagrambtn;
            this.telegrambtn.Clicked += OnButtontelegrambtn;
            this.phone1.Clicked += OnButtonphone1;
            this.phone2.Clicked += OnButtonphone2;
            this.phone3.Clicked += OnButtonphone3;
        }
        /// <summary>
        /// Returning true tells Xamarin.Forms the back press is handled, so the page is not popped.
        /// The confirmation dialog runs on the main thread afterwards and closes the main window
        /// only when the accept button is chosen.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            Device.BeginInvokeOnMainThread(async () =>
            {
                var exit = await DisplayAlert("خروج", "آیا میخواهید خارج شوید ؟",
                   "بله", "خیر").ConfigureAwait(false);
                if (exit)
                {
                    Process.GetCurrentProcess().CloseMainWindow();

                }
            });

            return true;
        }
 

        /// <summary>
        /// Returns the local path of the PDF, downloading it only when no file with that name
        /// exists yet, so later taps reuse the saved copy without the network. On any download or
        /// write failure it shows the exception message and returns null. The HttpClient is
        /// disposed in finally on both paths.
        /// </summary>
        async Task<string> DownloadPdfFileAsyncasan()
        {
            var filePath = Path.Combine(FileSystem.AppDataDirectory, "PRICE1401.05.05GARTEVEL.pdf");

            if (File.Exists(filePath))
                return filePath;

            var httpClient = new System.Net.Http.HttpClient();
            

            try
            {
                var pdfBytes = await httpClient.GetByteArrayAsync("https://www.peldania.example/wp-content/uploads/2022/07/PRICE1401.05.05GARTEVEL.pdf");
                File.WriteAllBytes(filePath, pdfBytes);
                return filePath;
            }
            catch (Exception ex)
            {   
                await Application.Current.MainPage.DisplayAlert("Error", ex.Message, "Ok");
            }
            finally
            {
                httpClient.Dispose();
            }

            return null;
        }

        /// <summary>
        /// Same cache-then-download flow as the first download method, but with its own file name
        /// and address, so the two PDFs are cached and refreshed independently.
        /// </summary>
        async Task<string> DownloadPdfFileAsyncmd()
        {
            var filePath = Path.Combine(FileSystem.AppDataDirectory, "PRICE1401.05.10MD.pdf");

            if (File.Exists(filePath))
                return filePath;

            var httpClient = new System.Net.Http.HttpClient();


            try
            {
                var pdfBytes = await httpClient.GetByteArrayAsync("https://www.peldania.example/wp-content/uploads/2022/08/PRICE1401.05.10MD.pdf");
                File.WriteAllBytes(filePath, pdfBytes);
                return filePath;
            }
            catch (Exception ex)
            {
                await Application.Current.MainPage.DisplayAlert("Error", ex.Message, "Ok");
            }
            finally
            {
                httpClient.Dispose();
            }

            return null;
        }
        /// <summary>
        /// A null path means the helper has already shown an error alert, so the handler simply
        /// stops. Otherwise the file opens in the platform's default viewer for that type.
        /// </summary>
        private async void OnButtonpriceasan(object sender, System.EventArgs e) {
            string filePath = await DownloadPdfFileAsyncasan();

            if (filePath != null)
            {
                await Launcher.OpenAsync(new OpenFileRequest
                {
                    File = new ReadOnlyFile(filePath)
                });
            }
        }
        /// <summary>
        /// Mirrors the first price handler but uses the second PDF's download method.
        /// </summary>
        private async void OnButtonpricemd(object sender, System.EventArgs e) {
            string filePath = await DownloadPdfFileAsyncmd();

            if (filePath != null)
            {
                await Launcher.OpenAsync(new OpenFileRequest
                {
                    File = new ReadOnlyFile(filePath)
                });
            }
        }
        /// <summary>
        /// The system launcher passes the link to whichever installed app or browser handles it.
        /// </summary>
        private async void OnButtonWhatsappbtn(object sender, System.EventArgs e) {
            Launcher.OpenAsync("http://wa.me/+989121234567");
        }
        private async void OnButtonInstagrambtn(object sender, System.EventArgs e) {
            Launcher.OpenAsync("https://www.instagram.com/peldania");
        }
        private async void OnButtontelegrambtn(object sender, System.EventArgs e) {
            Launcher.OpenAsync("https://t.me/peldania");
        }
        /// <summary>
        /// Gets the dialer from the cross-platform messaging plugin and asks it to start a call to
        /// a fixed number. The other two phone handlers differ only in the number.
        /// </summary>
        private async void OnButtonphone1(object sender, System.EventArgs e){
            IPhoneCallTask phoneDialer = CrossMessaging.Current.PhoneDialer;

        phoneDialer.MakePhoneCall("09121234567");

    }
        private async void OnButtonphone2(object sender, System.EventArgs e){
            IPhoneCallTask phoneDialer = CrossMessaging.Current.PhoneDialer;

        phoneDialer.MakePhoneCall("02100000001");

    }
        private async void OnButtonphone3(object sender, System.EventArgs e){
            IPhoneCallTask phoneDialer = CrossMessaging.Current.PhoneDialer;

        phoneDialer.MakePhoneCall("02100000002");

    }
        /// <summary>
        /// Opens the same profile link as the Instagram button's handler; the constructor does not
        /// attach it to any control.
        /// </summary>
        private void TapGestureRecognizer_Tapped_Instagram(object sender, System.EventArgs e) {
            Launcher.OpenAsync("https://www.instagram.com/peldania");
        }
    }
}
