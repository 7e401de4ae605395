/*
 * Runs the app end to end by starting the host under Mono, writing a whole script of commands to
 * its standard input and reading everything it prints until it exits. xUnit builds a new AppTests
 * for each test, so each test gets its own empty temporary folder as the app's data home. Offline
 * runs start mono inside unshare -n, whose new network namespace leaves the connectivity stub
 * finding no interface up but loopback. Each test then cuts the output into screens or picks out
 * lines by prefix and compares them with the expected text.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using Xunit;

namespace Tests
{
    /// <summary>Drives the app as a user does: the device stand-in runs as a child process under Mono.</summary>
    public class AppTests
    {
        readonly string appData = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString())).FullName;

        string Run(string input, bool offline = false)
        {
            var start = new ProcessStartInfo(offline ? "unshare" : "mono", (offline ? "-n mono " : "") + "Host.exe")
            {
                UseShellExecute = false,
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                StandardOutputEncoding = Encoding.UTF8,
                WorkingDirectory = AppDomain.CurrentDomain.BaseDirectory,
            };
            // Mono on Linux takes LocalApplicationData from XDG_DATA_HOME, and the Essentials stub
            // adds the entry assembly's name, so the app's files land in appData/Host.
            start.EnvironmentVariables["XDG_DATA_HOME"] = appData;
            using (var host = Process.Start(start))
            {
                host.StandardInput.Write(input);
                // Closing input makes the host's ReadLine return null once the script is used up,
                // which ends its loop and lets ReadToEnd finish.
                host.StandardInput.Close();
                var output = host.StandardOutput.ReadToEnd();
                host.WaitForExit();
                return output;
            }
        }

        /// <summary>
        /// Splitting on the marker drops it, and the empty piece before the first marker is
        /// removed: "screen a\nscreen b\n" gives "a\n" and "b\n". The host prints two screens
        /// before reading input, so the screen after the nth command is at index n + 1.
        /// </summary>
        static string[] Screens(string output) => output.Split(new[] { "screen " }, StringSplitOptions.RemoveEmptyEntries);

        /// <summary>
        /// Matching lines are joined with spaces, so two dialled numbers give "call 0912 call
        /// 0215".
        /// </summary>
        static string Lines(string output, string prefix) => string.Join(" ", Array.FindAll(output.Split('\n'), line => line.StartsWith(prefix)));

        [Fact]
        public void StartOpensTheTabsOnHomeOnlineAndWaitsForTheNetworkOffline()
        {
            var online = Run("");
            Assert.StartsWith("screen splash\n", online);
            Assert.EndsWith("screen home\n  tabs contactus garanti mylistprice MainPage home\n  Broswer: https://www.shop.example/\n", online);
            Assert.Contains("eval { const navs = document.getElementsByClassName(\"main-navigation\");", online);

            // Three commands give 2 + 3 = 5 screens: tapping reloadbtn offline leaves screens[2]
            // equal to the splash screen in screens[1], and the tap after going online reaches
            // home in screens[4].
            var offline = Screens(Run("tap reloadbtn\nonline\ntap reloadbtn\n", offline: true));
            Assert.Equal(5, offline.Length);
            Assert.Equal("splash\n  lottie\n  reloadbtn: تلاش مجدد\n", offline[1]);
            Assert.Equal(offline[1], offline[2]);
            Assert.StartsWith("home\n", offline[4]);
        }

        [Fact]
        public void WebTabShowsThePageOnlineAndRetriesOnlyOnceOnline()
        {
            var screens = Screens(Run("offline\ntab MainPage\ntap reloadbtn\nonline\ntap reloadbtn\n"));
            // screens[3] follows the tab command and screens[4] the first tap while offline, which
            // must leave the screen unchanged.
            Assert.EndsWith("  labelnointernet: خطا در اتصال به اینترنت\n  reloadbtn: تلاش مجدد\n", screens[3]);
            Assert.Equal(screens[3], screens[4]);
            // The eval lines printed while the tap after going online runs come after the printed
            // screen, so they end up at the start of the next chunk, screens[5].
            Assert.StartsWith(screens[3] + "eval { const elements", screens[5]);
            Assert.Contains("eval { const headers = document.getElementsByClassName(\"container header-contents left-toggle\");", screens[5]);
            Assert.EndsWith("  Broswer: https://www.shop.example/product-category/accessories/md/\n", screens[6]);
        }

        [Theory]
        [InlineData("home", "https://www.shop.example/")]
        [InlineData("MainPage", "https://www.shop.example/product-category/accessories/md/")]
        [InlineData("garanti", "https://www.warranty-shop.example/guarantee/")]
        [InlineData("contactus", "https://www.contact-site.example/contact/")]
        public void SiteLinkToTelDialsAndBringsBackTheStartPage(string tab, string startUrl)
        {
            // Of the four loads, only tel:0912 may print a call line, and the tab's WebView must
            // end on its start address.
            var output = Run($"tab {tab}\ngo tel:021/\ngo tel:dkp021\ngo https://site.example/0215\ngo tel:0912\n");
            Assert.Equal("call 0912", Lines(output, "call "));
            Assert.EndsWith($"  Broswer: {startUrl}\n", output);
        }

        [Fact]
        public void BackGoesBackInTheWebViewThenAsksBeforeClosing()
        {
            // An alert is printed while the next command runs, before its screen, so it ends the
            // chunk of the screen before: the second back's alert ends screens[3]. Seven chunks
            // are two at start plus one each for go, back, back, no and back, so no screen follows
            // yes or the tab command.
            var screens = Screens(Run("go https://www.shop.example/a\nback\nback\nno\nback\nyes\ntab mylistprice\n"));
            Assert.Contains("  Broswer: https://www.shop.example/a\n", screens[2]);
            Assert.Contains("  Broswer: https://www.shop.example/\n", screens[3]);
            Assert.EndsWith("\nalert خروج: آیا میخواهید خارج شوید ؟ [بله/خیر]\n", screens[3]);
            Assert.EndsWith("\nalert خروج: آیا میخواهید خارج شوید ؟ [بله/خیر]\n", screens[5]);
            Assert.Equal(7, screens.Length);
        }

        [Fact]
        public void PriceListOpensTheCachedFileElseShowsTheDownloadError()
        {
            // The file is placed where the Essentials stub's AppDataDirectory points, so the price
            // list can be opened without a download.
            var cached = Path.Combine(Directory.CreateDirectory(Path.Combine(appData, "Host")).FullName, "PRICE1401.05.05GARTEVEL.pdf");
            File.WriteAllText(cached, "%PDF");
            var output = Run("tab mylistprice\ntap priceasan\ntap pricemd\n");
            Assert.Contains($"\nopen file {cached}\nscreen mylistprice\n", output);
            // With the host's [Accept/Cancel] format, "[/Ok]" means an alert with no accept text
            // and Ok as its cancel button.
            Assert.Matches("\nalert Error: .+ \\[/Ok\\]\n", output);
            Assert.False(File.Exists(Path.Combine(appData, "Host", "PRICE1401.05.10MD.pdf")));
        }

        [Fact]
        public void SocialLinksOpenTheirAddresses()
        {
            var output = Run("tab mylistprice\ntap Whatsappbtn\ntap Instagrambtn\ntap telegrambtn\ntap instatext\n");
            Assert.Equal("open http://wa.me/+989121234567 open https://www.instagram.com/peldania open https://t.me/peldania open https://www.instagram.com/peldania", Lines(output, "open "));
        }

        [Fact]
        public void ShopPhonesDialTheirNumbers()
        {
            var output = Run("tab mylistprice\ntap phone1\ntap phone2\ntap phone3\n");
            Assert.Equal("call 09121234567 call 02100000001 call 02100000002", Lines(output, "call "));
        }
    }
}
