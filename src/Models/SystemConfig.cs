/*
 * Stores one setting as an SQLite row keyed by ConfigItem, so each item name can appear only once.
 */
using SQLite;

namespace TorveNex.App.Models
{
    public class SystemConfig
    {
        [PrimaryKey]
        public string ConfigItem { get; set; }
        public string ConfigValue { get; set; }
        
        public override string ToString()
        {
            return "SystemConfig";
        }
    }
}
