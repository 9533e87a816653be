/*
 * Checks typed input with anchored patterns.
 */
using System.Text.RegularExpressions;

namespace TorveNex.App.Services
{
    /// <summary>
    /// 輸入格式檢查
    /// </summary>
    public class CommonService
    {
        /// <summary>
        /// 全部為數字
        /// </summary>
        public bool IsNumber(string value)
        {
            // "0912" matches, while "" and "09 12" do not; a null value makes Regex.IsMatch throw.
            return Regex.IsMatch(value, "^[0-9]+$");
        }

        /// <summary>
        /// 只有英文字母及數字，且兩者都有
        /// </summary>
        public bool IsHasEnglishAndNumber(string value)
        {
            // The two lookaheads need at least one letter and one digit: "abc123" passes, "abc"
            // and "abc-12" fail.
            return Regex.IsMatch(value, "^(?=.*[A-Za-z])(?=.*[0-9])[A-Za-z0-9]+$");
        }
    }
}
