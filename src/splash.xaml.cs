/*
 * Shows a splash screen that checks network connectivity when gotherpage fires, then either moves
 * to the tabbed main page or reveals a reload button whose click repeats the check.
 */
using System;

using Plugin.Connectivity;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace App
{
	[XamlCompilation(XamlCompilationOptions.Compile)]

    public partial class splash : ContentPage
    {
        public splash()
        {
            InitializeComponent();
        }
        private  void gotherpage(object sender ,EventArgs e)
        {
          if(CrossConnectivity.Current.IsConnected)
            {
                // Replacing MainPage drops the splash page, so navigation cannot return to it.
                Application.Current.MainPage = new NavigationPage(new TabbedPagemain());
            }
            else
            {
                reloadbtn.IsVisible = true;
                lottie.RepeatCount = 10;
                reloadbtn.Clicked += OnButtonreloadbtn;
            }
        }
        /// <summary>
        /// When still offline this does nothing, leaving the reload button visible for another try.
        /// </summary>
        private void OnButtonreloadbtn(object sender, EventArgs e)
        {
            if (CrossConnectivity.Current.IsConnected)
            {
                Application.Current.MainPage = new NavigationPage(new TabbedPagemain());

            }
        }
    }
}
