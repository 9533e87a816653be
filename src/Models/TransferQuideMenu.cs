/*
 * One TransferQuideMenu entry: icon, title, description and a tap command that only this assembly
 * can set.
 */
using Xamarin.Forms;

namespace TorveNex.App.Models
{
    public class TransferQuideMenu
    {
        public string IconSource { get; set; }
        public string Title { get; set; }
        public string Description { get; set; }
        public Command TapCommand { get; internal set; }
    }
}
