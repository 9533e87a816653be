/*
 * Provides a generic table wrapper over one SQLite file: each typed service derives from
 * DataBaseService<T>, and its constructor creates the table for T. Every service reaches the
 * database through the static LocalDataBase, so all tables share one open connection. Subclasses
 * add their own queries through the protected Connection.
 */
using System.Collections.Generic;
using System.IO;
using SQLite;
using TorveNex.App.Models.SQLite;
using Xamarin.Essentials;

namespace TorveNex.App.Services
{
    /// <summary>
    /// 本機資料庫(SQLite)的資料表，第一次使用時建立
    /// </summary>
    public class DataBaseService<T> : ISQLite<T> where T : new()
    {
        /// <summary>
        /// 所有資料表共用的連線
        /// </summary>
        protected SQLiteConnection Connection => LocalDataBase.Connection;

        /// <summary>
        /// Building any service is enough to ensure its table exists before its first query.
        /// </summary>
        public DataBaseService()
        {
            Init();
        }

        /// <summary>
        /// SQLite Init
        /// </summary>
        public void Init()
        {
            // In sqlite-net, CreateTable creates the table only if it is missing, so repeated
            // construction leaves existing rows in place.
            Connection.CreateTable<T>();
        }

        /// <summary>
        /// 全部資料
        /// </summary>
        public List<T> All()
        {
            // Loads the whole table into memory; an empty table gives an empty list.
            return Connection.Table<T>().ToList();
        }
    }

    /// <summary>
    /// 本機資料庫檔案 AppDataDirectory/TorveNex.db3
    /// </summary>
    internal static class LocalDataBase
    {
        private static SQLiteConnection _Connection;

        public static SQLiteConnection Connection
        {
            get
            {
                string path = Path.Combine(FileSystem.AppDataDirectory, "TorveNex.db3");
                // On first access _Connection is null, so null differs from the path and a
                // connection opens; later calls reuse it while the path stays the same.
                if (_Connection?.DatabasePath != path)
                {
                    _Connection = new SQLiteConnection(path);
                }
                return _Connection;
            }
        }
    }
}
