/*
 * Starts the Forms application with a new splash page as MainPage.
 */
using Xamarin.Forms;

namespace App
{
    public class App : Application
    {
        public App()
        {
            MainPage = new splash();
        }
    }
}
