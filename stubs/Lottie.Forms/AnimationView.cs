// Stand-in for the Com.Airbnb.Xamarin.Forms.Lottie package, which no registry serves here. A renderer is
// not rebuilt: nothing is drawn, and an autoplayed animation that does not repeat forever "finishes" on a
// later turn of the main thread.
using System;
using Xamarin.Forms;

namespace Lottie.Forms
{
    public enum RepeatMode { Infinite, Restart, Reverse }

    public class AnimationView : View
    {
        public static readonly BindableProperty AnimationProperty = BindableProperty.Create(nameof(Animation), typeof(object), typeof(AnimationView));
        public static readonly BindableProperty RepeatModeProperty = BindableProperty.Create(nameof(RepeatMode), typeof(RepeatMode), typeof(AnimationView), RepeatMode.Restart);
        public static readonly BindableProperty RepeatCountProperty = BindableProperty.Create(nameof(RepeatCount), typeof(int), typeof(AnimationView), 0);
        public static readonly BindableProperty AutoPlayProperty = BindableProperty.Create(nameof(AutoPlay), typeof(bool), typeof(AnimationView), true);

        public event EventHandler OnFinishedAnimation;

        public AnimationView()
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                if (AutoPlay && RepeatMode != RepeatMode.Infinite)
                    OnFinishedAnimation?.Invoke(this, EventArgs.Empty);
            });
        }

        public object Animation { get => GetValue(AnimationProperty); set => SetValue(AnimationProperty, value); }
        public RepeatMode RepeatMode { get => (RepeatMode)GetValue(RepeatModeProperty); set => SetValue(RepeatModeProperty, value); }
        public int RepeatCount { get => (int)GetValue(RepeatCountProperty); set => SetValue(RepeatCountProperty, value); }
        public bool AutoPlay { get => (bool)GetValue(AutoPlayProperty); set => SetValue(AutoPlayProperty, value); }
    }
}
