/*
 * Contract for supplying a loading GIF as a Base64 string.
 */
namespace TorveNex.App.Services
{
    public interface IGifService
    {
        string GetLoadingGifBase64();
    }
}
