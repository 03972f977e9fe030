/*
 * Checks password-keyed save data, text that follows the selected language, and the start screen
 * shown when the server answers with 503.
 */
using System.Net;
using SelroTia.Data;
using SelroTia.Managers;
using SelroTia.Utils;
using Xunit;

namespace SelroTia.Tests
{
    public class RuleTests
    {
        [Fact]
        public void SaveDataRoundTripsAndMissingOrWrongPasswordFails()
        {
            var folder = Directory.CreateTempSubdirectory("selrotia").FullName;
            // Reading before anything is written gives null rather than an exception.
            Assert.Null(SaveDataUtil.Read<UserData>(folder, "secret"));
            SaveDataUtil.Write(folder, new UserData { id = 10000042, passwd = "abcdefgh" }, "secret");
            var read = SaveDataUtil.Read<UserData>(folder, "secret");
            Assert.Equal(10000042u, read.id);
            Assert.Equal("abcdefgh", read.passwd);
            // A wrong password throws instead of returning null, unlike a missing file.
            Assert.ThrowsAny<Exception>(() => SaveDataUtil.Read<UserData>(folder, "other"));
            SaveDataUtil.Delete<UserData>(folder);
            Assert.Null(SaveDataUtil.Read<UserData>(folder, "secret"));
        }

        [Fact]
        public void TextFollowsLanguageAndFormatsTextArguments()
        {
            // Gives this process a fresh data folder and registered platform info before Text and
            // DataManager are used.
            Phone.InProcess();
            Assert.Equal("残コインが30枚不足しました。", Text.InsufficientCoin.Get(30, Text.Sheet));
            DataManager.Inst.UpdateLanguage(Language.Chinese);
            try
            {
                Assert.Equal("剩餘金幣不足30枚。", Text.InsufficientCoin.Get(30, Text.Sheet));
                Assert.Equal("聊天", TextExt.Get(Text.Chat));
            }
            finally
            {
                // The language lives on the shared DataManager instance, so it is set back to
                // Japanese even when an assertion fails.
                DataManager.Inst.UpdateLanguage(Language.Japanese);
            }
        }

        [Fact]
        public void MaintenanceAnswerShowsMaintenanceMessage()
        {
            // serve: false skips the stub server, leaving the Url free for the listener below,
            // which answers every request with 503.
            using var phone = new Phone(serve: false);
            using var server = new HttpListener();
            server.Prefixes.Add(phone.Url + "/");
            server.Start();
            Task.Run(() =>
            {
                while (server.IsListening)
                {
                    var context = server.GetContext();
                    context.Response.StatusCode = 503;
                    context.Response.Close();
                }
            });
            // Screen 0 is what the app printed before the first prompt. The Japanese text follows
            // the default LANG.
            Assert.Contains("Alert: エラー | 只今サーバーメンテナンス中です | [OK]", phone.Run()[0]);
        }
    }
}
