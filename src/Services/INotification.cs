/*
 * Contract that raises a notification with a title, message and string key-value data.
 */
using System.Collections.Generic;

namespace TorveNex.App.Services
{
    public interface INotification
    {
        void CreateNotification(string title, string message, IDictionary<string, string> data);
    }
}
