/*
 * Stores login rows and reads back the newest one; DeleteAll clears every login at once. The async
 * methods run synchronously and wrap their results in completed Tasks.
 */
using System.Threading.Tasks;
using TorveNex.App.Models.SQLite.DataBase;

namespace TorveNex.App.Services
{
    /// <summary>
    /// 會員登入資料
    /// </summary>
    public class MemberDataBaseService : DataBaseService<MemberDataBase>
    {
        public Task SaveMemberLoginInfoAsync(MemberDataBase memberDataBase)
        {
            // Plain Insert, not replace: a row whose Id already exists makes the call throw
            // synchronously, because no Task exists yet.
            return Task.FromResult(Connection.Insert(memberDataBase));
        }

        /// <summary>
        /// 取得最近一次的登入資料，未登入時回傳null
        /// </summary>
        public MemberDataBase GetMemberLoginInfo()
        {
            // Several rows can exist, so the one with the latest CreateTime wins; an empty table
            // gives null.
            return Connection.Table<MemberDataBase>().OrderByDescending(x => x.CreateTime).FirstOrDefault();
        }

        public Task<MemberDataBase> GetMemberLoginInfoAsync()
        {
            return Task.FromResult(GetMemberLoginInfo());
        }

        public int DeleteAll()
        {
            // Returns the number of rows removed, 0 if nobody was logged in.
            return Connection.DeleteAll<MemberDataBase>();
        }

        public Task DeleteAllAsync()
        {
            return Task.FromResult(DeleteAll());
        }
    }
}
