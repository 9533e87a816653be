/*
 * Contract that launches the given URI asynchronously and returns a boolean result.
 */
using System.Threading.Tasks;

namespace TorveNex.App.Services
{
    public interface IOpenAppService
    {
        Task<bool> Launch(string stringUri);
    }
}
