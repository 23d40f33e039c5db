using VelraTor.Consumidor.ViewModels;
using System;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace VelraTor.Consumidor.Views
{
    public partial class HomePage : ContentPage
    {
        private const int SEC_PER_SLIDE = 4;

        private int _slideCount;
        private CancellationTokenSource _cancellationTokenSource;

        public HomePage()
        {
            InitializeComponent();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            var vm = this.BindingContext as HomePageViewModel;
            // The slide count is sampled once per appearance. Slides added later are not reached
            // until the page reappears.
            _slideCount = vm.Slides.Count;

            StartSlideAnimation();
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            // Stops the slide loop when leaving. OnAppearing creates a fresh token source and loop
            // each time.
            _cancellationTokenSource.Cancel();
        }

        protected void StartSlideAnimation()
        {
            _cancellationTokenSource = new CancellationTokenSource();
            // Each loop reads its own token, so the source a later appearance creates does not keep
            // it running.
            var token = _cancellationTokenSource.Token;
            Task.Factory.StartNew(() =>
            {
                while (true)
                {
                    if (token.IsCancellationRequested)
                        break;

                    // Each slide is shown for SEC_PER_SLIDE seconds. With 4 slides, a full cycle
                    // takes about 16 s.
                    Task.Delay(TimeSpan.FromSeconds(SEC_PER_SLIDE)).Wait();

                    // Position changes must happen on the UI thread, not this background loop. A
                    // page left during the wait shows no further slide.
                    if (!token.IsCancellationRequested)
                        Device.BeginInvokeOnMainThread(ShowNextSlide);
                }
            }, token);
        }
        private void ShowNextSlide()
        {
            // Wraps around. With 3 slides, positions go 0, 1, 2, then back to 0.
            if (Slides.Position < (_slideCount - 1))
            {
                Slides.Position++;
            }
            else
            {
                Slides.Position = 0;
            }
        }
    }
}
