using TorveNex.App.Services.Member;
using Xunit;

namespace TorveNex.App.Tests
{
    public class MemberTests
    {
        public MemberTests() => AppFixture.Start();

        [Fact]
        public void VerifyCodesAreSixDigitsSingleUseAndPerKind()
        {
            var service = new MemberService();
            var phone = "0955000001";
            Assert.Equal("0003", service.GetForgetPasswordVerifyCode(phone).Code);

            var sent = service.GetVerifyCode(phone);
            var code = sent.Data.MemberPassword.VerifyCode;
            Assert.Matches("^[0-9]{6}$", code);
            Assert.Contains(code, sent.Message);
            Assert.Equal("0006", service.Register(phone, "abc123", code == "000000" ? "111111" : "000000", "").Code);
            Assert.Equal("0000", service.Register(phone, "abc123", code, "").Code);
            Assert.Equal("0004", service.GetVerifyCode(phone).Code);

            Assert.Equal("0001", service.Login(phone, "abc124", "").Code);
            for (int i = 0; i < 3; i++) Assert.Equal("0000", service.GetForgetPasswordVerifyCode(phone).Code);
            Assert.Equal("0005", service.GetForgetPasswordVerifyCode(phone).Code);
        }
    }
}
