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
            start.EnvironmentVariables["XDG_DATA_HOME"] = appData;
            using (var host = Process.Start(start))
            {
                host.StandardInput.Write(input);
                host.StandardInput.Close();
                var output = host.StandardOutput.ReadToEnd();
                host.WaitForExit();
                return output;
            }
        }

        [Fact]
        public void StartOpensTheTabsOnHomeOnlineAndWaitsForTheNetworkOffline()
        {
            var online = Run("");
            Assert.StartsWith("screen splash\n", online);
            Assert.EndsWith("screen home\n  tabs contactus garanti mylistprice MainPage home\n  Broswer: https://www.shop.example/\n", online);
            Assert.Contains("eval const navs = document.getElementsByClassName(\"main-navigation\");", online);

            var offline = Run("tap reloadbtn\nonline\ntap reloadbtn\n", offline: true).Split(new[] { "screen " }, StringSplitOptions.RemoveEmptyEntries);
            Assert.Equal(5, offline.Length);
            Assert.Equal("splash\n  lottie\n  reloadbtn: تلاش مجدد\n", offline[1]);
            Assert.Equal(offline[1], offline[2]);
            Assert.StartsWith("home\n", offline[4]);
        }
    }
}
