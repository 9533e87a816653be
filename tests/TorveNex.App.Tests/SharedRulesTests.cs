/*
 * Checks two input rules of CommonService and the loading of backend settings into
 * SystemConfigService, with the fixture started first.
 */
using Platform;
using TorveNex.App.Cores;
using TorveNex.App.Services;
using Xunit;

namespace TorveNex.App.Tests
{
    public class SharedRulesTests
    {
        public SharedRulesTests() => AppFixture.Start();

        [Theory]
        [InlineData("0912345678", true)]
        [InlineData("09123a5678", false)]
        [InlineData("0912 345678", false)]
        [InlineData("", false)]
        public void IsNumberAcceptsOnlyDigits(string value, bool expected)
        {
            // Only an unbroken run of digits passes; a letter, a space or an empty string fails.
            Assert.Equal(expected, new CommonService().IsNumber(value));
        }

        [Theory]
        [InlineData("abc123", true)]
        [InlineData("abcdef", false)]
        [InlineData("123456", false)]
        [InlineData("abc 123", false)]
        [InlineData("abc_123", false)]
        public void PasswordNeedsLettersAndDigitsOnly(string value, bool expected)
        {
            // Passes only with at least one letter and one digit and nothing else, so letters
            // alone, digits alone, a space or an underscore all fail.
            Assert.Equal(expected, new CommonService().IsHasEnglishAndNumber(value));
        }

        [Fact]
        public void LoadBackendDataFillsTheSettingsTable()
        {
            var settings = new SystemConfigService();
            settings["CheckVersionTitle"] = "";
            // An unknown key reads as an empty string. The title is emptied first so that only the
            // load can fill it.
            Assert.Equal("", settings["NoSuchItem"]);

            Phone.Invoke(() => settings.LoadBackendData());

            Assert.NotEqual("", settings["CheckVersionTitle"]);
            Assert.StartsWith("http", settings[Strings.MemberFansProjectUrl]);
        }
    }
}
