// Stand-in for the Xam.Plugins.Messaging package, which no registry serves here. The phone's dialer is
// not rebuilt: a call prints "call NUMBER".
using System;

namespace Plugin.Messaging
{
    public interface IPhoneCallTask
    {
        bool CanMakePhoneCall { get; }
        void MakePhoneCall(string number);
    }

    public class PhoneCallTask : IPhoneCallTask
    {
        public bool CanMakePhoneCall => true;
        public void MakePhoneCall(string number) => Console.WriteLine("call " + number);
    }

    public class Messaging
    {
        public IPhoneCallTask PhoneDialer { get; } = new PhoneCallTask();
    }

    public static class CrossMessaging
    {
        public static Messaging Current { get; } = new Messaging();
    }
}
