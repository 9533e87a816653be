/*
 * A generic envelope: Code and Message report the outcome, and Data carries the payload of type T.
 */
namespace TorveNex.App.Models.Member
{
    /// <summary>
    /// 會員API回傳結果：Code "0000" 為成功
    /// </summary>
    public class ApiResult<T>
    {
        public string Code { get; set; }
        public string Message { get; set; }
        public T Data { get; set; }
    }
}
