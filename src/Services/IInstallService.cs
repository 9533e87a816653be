/*
 * Contract that reports whether an app is installed, given a package name and deep link.
 */
namespace TorveNex.App.Services
{
    public interface IInstallService
    {
        bool IsInstall(string packageName, string deepLink);
    }
}
