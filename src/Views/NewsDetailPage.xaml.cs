/*
 * Shows one event's details with the event itself as binding context, and records the event as
 * read when the page is built.
 */
using TorveNex.App.Models;
using TorveNex.App.Models.SQLite.DataBase;
using TorveNex.App.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TorveNex.App.Views
{
    /// <summary>
    /// 活動訊息詳細頁
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NewsDetailPage : ContentPage
    {
        /// <summary>
        /// 活動訊息詳細頁初始化
        /// </summary>
        /// <param name="ev">活動訊息</param>
        public NewsDetailPage(Event ev)
        {
            InitializeComponent();

            // Binding straight to the event means the XAML reads the model's own properties; no
            // view model is involved.
            BindingContext = ev;

            //標為已讀(首頁活動訊息角標不再計入)
            new EventIsReadDataBaseService().SaveEventIsRead(new EventIsReadDataBase { Guid = ev.Guid.ToString() });
        }
    }
}
