/*
 * Holds one configuration item and value, a file as Base64 text with its actual path, and a store
 * list that the constructor starts empty rather than null.
 */
using System.Collections.Generic;
using TorveNex.App.ViewModels;

namespace TorveNex.App.Models
{
    public class AccompanyMelletoConfigViewModel : BaseViewModel
    {
        public AccompanyMelletoConfigViewModel()
        {
            this.SiteStoreList = new List<SiteStore>();
        }

        public string ConfigItem { get; set; }
        public string ConfigValue { get; set; }
        public string FileBase64 { get; set; }
        public string FileActualPath { get; set; }
        public List<SiteStore> SiteStoreList { get; set; }
    }
}
