namespace TorveNex.App.Models.SQLite
{
    /// <summary>
    /// Platform hook that sets up the local database.
    /// </summary>
    public interface ISQLite <T>
    {
        /// <summary>
        /// SQLite Init
        /// </summary>
        void Init();
    }
}
