/*
 * Wraps the single SiteViewModel given to the constructor in a public field.
 */
using TorveNex.App.ViewModels;

namespace TorveNex.App.Models
{
    public class SiteInformation
    {
        public SiteViewModel Site;

        public SiteInformation(SiteViewModel site)
        {
            Site = site;
        }
    }
}
