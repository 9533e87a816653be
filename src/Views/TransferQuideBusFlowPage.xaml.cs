namespace TorveNex.App.Views
{
    using TorveNex.App.Models;
    using TorveNex.App.ViewModels;
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;

    /// <summary>
    /// 轉乘導覽-客運流程.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TransferQuideBusFlowPage : ContentPage
    {
        private TransferQuideBusFlowViewModel VM;
        private bool IsNeedReset;
        private int InAppearingCount;

        /// <summary>
        /// 轉乘導覽-客運流程.
        /// </summary>
        /// <param name="site">此站點.</param>
        /// <param name="stopEstimated">次班公車到站時間.</param>
        public TransferQuideBusFlowPage(SiteViewModel site, PublicSiteTransfer stopEstimated)
        {
            this.InitializeComponent();
            this.VM = new TransferQuideBusFlowViewModel(site, stopEstimated);
            this.BindingContext = this.VM;
        }

        /// <summary>
        /// 離開畫面.
        /// </summary>
        protected override void OnDisappearing()
        {
            this.InAppearingCount++;

            if (this.VM != null)
            {
                this.VM.IsClosePage = true;
                this.IsNeedReset = true;
            }

            base.OnDisappearing();
        }

        /// <summary>
        /// 在頁面出現的可重寫方法.
        /// </summary>
        protected override void OnAppearing()
        {
            if (this.VM != null)
            {
                this.VM.IsClosePage = false;

                switch (Device.RuntimePlatform)
                {
                    case Device.Android:
                        // Android restarts only when the count reaches 4. Starting from 0, the
                        // sequence appear, leave, appear, leave, appear gives 4 here, so a single
                        // return, which gives 2, does not restart.
                        if (this.IsNeedReset && this.InAppearingCount == 4)
                        {
                            this.VM.CountDownTimer();
                            this.IsNeedReset = false;
                            // Zeroing here means the increment below leaves the count at 1, the
                            // same as after the first appearance, so the next cycle follows the
                            // same arithmetic.
                            this.InAppearingCount = 0;
                        }

                        break;
                    case Device.iOS:
                        // On iOS, appear then leave gives 2 here, so every return restarts the
                        // countdown.
                        if (this.IsNeedReset && this.InAppearingCount == 2)
                        {
                            this.VM.CountDownTimer();
                            this.IsNeedReset = false;
                            this.InAppearingCount = 0;
                        }

                        break;
                }
            }

            // This counter advances on both appearing and leaving, so each visible-then-hidden
            // cycle adds 2. Other platforms never restart the countdown.
            this.InAppearingCount++;
            base.OnAppearing();
        }
    }
}
