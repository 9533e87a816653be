/*
 * A saved login row; Id is the primary key, and CreateTime decides which row counts as the current
 * login.
 */
using System;
using SQLite;

namespace TorveNex.App.Models.SQLite.DataBase
{
    /// <summary>
    /// 會員登入資料
    /// </summary>
    public class MemberDataBase
    {
        [PrimaryKey]
        public string Id { get; set; }
        public DateTime CreateTime { get; set; }
        public string LoginPhoneNumber { get; set; }
        public string Password { get; set; }
        public bool IsPasswordReset { get; set; }
        public string VerifyCode { get; set; }
        public int? MemberId { get; set; }
    }
}
