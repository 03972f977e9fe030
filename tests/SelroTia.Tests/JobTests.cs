/*
 * End-to-end tests that drive the app through a scripted Phone against a local story server and
 * check the rendered screen after each command. Run returns one screen dump per step, with index 0
 * being the start screen and index n the screen after the nth command. The saved user, settings
 * and server state carry over between Run calls on the same Phone. Some tests post to the server
 * directly to set up coins, bought images or pending transactions before the app looks at them.
 */
using System.Net;
using System.Text;
using Plugin.InAppBilling;
using Plugin.InAppBilling.Abstractions;
using SelroTia.Utils;
using Xamarin.Forms;
using Xunit;

namespace SelroTia.Tests
{
    public class JobTests
    {
        /// <summary>
        /// Opens 放課後の約束 and advances it with five taps; other tests extend this script to reach the
        /// story's pictures and ending.
        /// </summary>
        static readonly string[] Story1 = { "tap 放課後の約束", "tap ScrollContent", "tap ScrollContent", "tap ScrollContent", "tap ScrollContent", "tap ScrollContent" };

        [Fact]
        public void FirstRunRegistersAndLaterRunLogsInAsSavedUser()
        {
            using var phone = new Phone();
            var first = phone.Run("tap アルバム", "tap マイページ");
            Assert.Contains("Tabs: [チャット] アルバム マイページ", first[0]);
            Assert.Contains("Label: 星空の下で", first[0]);
            Assert.Contains("Label (EmptyText): アルバムがありません", first[1]);
            // The first registered user gets id 10000001 and the starting coin count, 150 here.
            Assert.Contains("Label: 10000001", first[2]);
            Assert.Contains("Label: 150", first[2]);
            // A user who is not an admin sees no environment switch.
            Assert.DoesNotContain("EnvironmentBtn", first[2]);
            var later = phone.Run("tap マイページ");
            Assert.Contains("Label: 10000001", later[1]);
            // The inheriting code is unchanged because the second run logs in with the saved user
            // instead of registering again.
            Assert.Equal(Phone.InheritingCode(first[2]), Phone.InheritingCode(later[1]));
        }

        [Fact]
        public void FiltersShowUnreadReadFavoriteAndAllAndPullRefreshes()
        {
            using var phone = new Phone();
            phone.Run("tap 放課後の約束");
            // Screens: s[1] unread, s[2] read, s[3] favourite, s[4] all, s[5] after pull refresh.
            // Opening 放課後の約束 first has marked it read, so it moves from the unread list to the
            // read list.
            var s = phone.Run("pick FilterPicker 1", "pick FilterPicker 2", "pick FilterPicker 3", "pick FilterPicker 0", "pull ItemsListView");
            Assert.DoesNotContain("放課後の約束", s[1]);
            Assert.Contains("星空の下で", s[1]);
            Assert.Contains("放課後の約束", s[2]);
            Assert.DoesNotContain("星空の下で", s[2]);
            // No story is a favourite yet, so the favourite filter shows no rows.
            Assert.DoesNotContain("FavoriteBtn", s[3]);
            Assert.Contains("放課後の約束", s[4]);
            Assert.Contains("雨の日の図書室", s[5]);
        }

        [Fact]
        public void FavoriteIsKeptAndUnfavoritedStoryLeavesFavoriteList()
        {
            using var phone = new Phone();
            // The number after a target picks which of several matching elements is tapped; the
            // assertion checks that the icon directly under 雨の日の図書室 turned to favorite_on.png.
            var s = phone.Run("tap FavoriteBtn 2");
            Assert.Contains("雨の日の図書室\n          Image (FavoriteBtn): favorite_on.png", s[1]);
            // A new Run keeps the favourite, so the favourite filter lists only 雨の日の図書室; tapping
            // its button then drops it from that filtered list.
            s = phone.Run("pick FilterPicker 3", "tap FavoriteBtn");
            Assert.Contains("雨の日の図書室", s[1]);
            Assert.DoesNotContain("放課後の約束", s[1]);
            Assert.DoesNotContain("雨の日の図書室", s[2]);
        }

        [Fact]
        public void StoryShowsOneChatPerTapThenEnd()
        {
            using var phone = new Phone();
            // Two taps past Story1 reach the end: s[7] shows the last line without the end marker,
            // and s[8] adds --END--.
            var s = phone.Run(Story1.Concat(new[] { "tap ScrollContent", "tap ScrollContent" }).ToArray());
            Assert.Contains("---- 放課後の約束", s[1]);
            // Each tap reveals exactly one chat. A left chat renders its icon before name and
            // text, while ユウ's right-side chat renders the text before the icon.
            Assert.Contains("Image: icon_001.png\n        StackLayout\n          Label: ミサキ", s[1]);
            Assert.DoesNotContain("ひまだよ", s[1]);
            Assert.Contains("Label: ユウ", s[2]);
            Assert.Contains("ひまだよ\n        Image: icon_002.png", s[2]);
            Assert.Contains("一緒に行ってみない？", s[3]);
            // The fourth chat revealed is a picture, rendered as a stream image.
            Assert.Contains("Label: ユウ\n          Image: stream 68 bytes", s[4]);
            Assert.Contains("（つづく）", s[7]);
            Assert.DoesNotContain("--END--", s[7]);
            Assert.Contains("Label: --END--", s[8]);
        }

        [Fact]
        public void ImageFullScreenFadesShowsResetsPansAndPinches()
        {
            using var phone = new Phone();
            // After tapping a picture open, a first tap on MainImage brings up the close area. A
            // 1.5 pinch at the centre gives offset -90,-160, and a pan of -30,-40 adds to it,
            // giving -120,-200. A double tap resets scale and offset, and ✕ returns to the story.
            var s = phone.Run(Story1.Take(5).Concat(new[] { "tap \"stream 68 bytes\" 2", "tap MainImage", "pinch MainImage 1.5 0.5 0.5", "pan MainImage -30 -40", "doubletap MainImage", "tap ✕" }).ToArray());
            Assert.Contains("Image (MainImage) [0,0]: stream 68 bytes", s[6]);
            Assert.DoesNotContain("CloseArea", s[6]);
            Assert.Contains("ContentView (CloseArea) [0,0]\n      Label: ✕", s[7]);
            Assert.Contains("Image (MainImage) [0,0]: stream 68 bytes scale 1.5 at -90,-160", s[8]);
            Assert.Contains("Image (MainImage) [0,0]: stream 68 bytes scale 1.5 at -120,-200", s[9]);
            Assert.Contains("Image (MainImage) [0,0]: stream 68 bytes\n", s[10]);
            Assert.Contains("---- 放課後の約束", s[11]);
        }

        [Fact]
        public void BuyingPaidImageTakesCoinsAndTooFewCoinsOffersShop()
        {
            using var phone = new Phone();
            var s = phone.Run(Story1.Concat(new[] { "tap \"stream 68 bytes\" 3", "tap OK", "tap OK", "tap \"stream 68 bytes\" 3", "back", "back", "tap 雨の日の図書室", "tap ScrollContent", "tap ScrollContent", "tap \"stream 68 bytes\"", "tap OK" }).ToArray());
            // The paid image costs 100 coins here: 150 → 50. Later, a second paid image with only
            // 50 coins left is short by 100 - 50 = 50, so the app offers the shop instead.
            Assert.Contains("Alert: 確認 | 閲覧する為にはコインが必要です\n150枚 → 50枚 | [OK] [キャンセル]", s[7]);
            Assert.Contains("Alert: 確認 | 購入が成功しました", s[8]);
            // The image already bought opens straight away, without another payment prompt.
            Assert.Contains("Image (MainImage)", s[10]);
            Assert.Contains("Alert: 確認 | 残コインが50枚不足しました。", s[16]);
            Assert.Contains("---- 特定商取引法に基づく表記", s[17]);
            s = phone.Run("tap マイページ", "tap アルバム");
            // The spent coins stay spent, and the bought picture appears in the album.
            Assert.Contains("Label: 50", s[1]);
            Assert.Contains("Image [0,0]: stream 68 bytes", s[2]);
        }

        [Fact]
        public void AlbumShowsBoughtImagesThreeToARow()
        {
            using var phone = new Phone();
            phone.Run();
            // The pre-purchase answers {"id":n}; the body for the confirm call is built by
            // trimming the closing brace and appending userID and a non-empty receipt. Pack 3
            // gives enough coins to buy images 2 to 5.
            var id = phone.Post("/purchase/coin/pre", "{\"userID\":10000001,\"shopID\":3}");
            phone.Post("/purchase/coin", id.TrimEnd('}') + ",\"userID\":10000001,\"receipt\":\"r\"}");
            foreach (var image in new[] { 2, 3, 4, 5 })
                phone.Post("/purchase/image", "{\"userID\":10000001,\"imageID\":" + image + "}");
            var s = phone.Run("tap アルバム", "tap \"stream 68 bytes\" 4");
            Assert.DoesNotContain("EmptyText", s[1]);
            // Four bought images are laid out three to a row: cells [0,0] to [0,2], then [1,0].
            Assert.Contains("Image [0,0]: stream 68 bytes\n          Image [0,1]: stream 68 bytes\n          Image [0,2]: stream 68 bytes\n          Image [1,0]", s[1]);
            Assert.Contains("Image (MainImage)", s[2]);
        }

        [Fact]
        public void PushNotificationSwitchesAndIsSaved()
        {
            using var phone = new Phone();
            var s = phone.Run("tap マイページ", "tap receiveBtn");
            // Each tap toggles the button label and calls the push service's subscription switch,
            // which the phone records in Errors.
            Assert.Contains("Button (receiveBtn): 受信する", s[1]);
            Assert.Contains("Button (receiveBtn): 受信しない", s[2]);
            Assert.Contains("OneSignal.SetSubscription(False)", phone.Errors);
            s = phone.Run("tap マイページ", "tap receiveBtn");
            // The second Run starts from 受信しない, so the switched setting was saved.
            Assert.Contains("Button (receiveBtn): 受信しない", s[1]);
            Assert.Contains("Button (receiveBtn): 受信する", s[2]);
            Assert.Contains("OneSignal.SetSubscription(True)", phone.Errors);
        }

        [Fact]
        public void LanguageSwitchesTextsReloadsDataAndIsSaved()
        {
            using var phone = new Phone();
            // Picker index 1 is Chinese. s[2] shows the page already relabelled, and s[3] shows
            // the chat list reloaded with Chinese titles.
            var s = phone.Run("tap マイページ", "pick LanguagePicker 1", "tap 聊天");
            Assert.Contains("Tabs: 聊天 相簿 [我的頁面]", s[2]);
            Assert.Contains("Button (PurchaseBtn): 購買金幣", s[2]);
            Assert.Contains("Picker (FilterPicker): 全部 [全部|未讀|已讀|收藏]", s[3]);
            Assert.Contains("放學後的約定", s[3]);
            s = phone.Run("tap 放學後的約定", "back", "tap 我的頁面");
            // Story text from the server also arrives in Chinese, and the picker keeps Chinese
            // after reopening.
            Assert.Contains("Label: 欸，今天放學後有空嗎？", s[1]);
            Assert.Contains("Picker (LanguagePicker): 繁體中文 [日本語|繁體中文]", s[3]);
            // A fresh phone whose Lang is a Taiwanese Chinese locale starts in Chinese without any
            // setting.
            using var chinese = new Phone { Lang = "zh_TW.UTF-8" };
            Assert.Contains("Tabs: [聊天] 相簿 我的頁面", chinese.Run()[0]);
        }

        [Fact]
        public void ContactOpensContactAddress()
        {
            using var phone = new Phone();
            Assert.Contains("Opened: https://www.story.example/contact/", phone.Run("tap マイページ", "tap ContactBtn")[2]);
        }

        [Fact]
        public void TakeOverNeedsIdAndCodeAndRejectsWrongCode()
        {
            using var phone = new Phone();
            var code = Phone.InheritingCode(phone.Run("tap マイページ")[1]);
            // The second phone serves no server of its own but shares the first phone's URL, so it
            // registers as 10000002 before taking over. Each error alert is dismissed with an
            // extra OK.
            using var other = new Phone(serve: false) { Url = phone.Url };
            var s = other.Run("tap マイページ", "tap TakeOverBtn", "tap OK", "tap OK", "type UserID 10000001", "tap OK", "tap OK", "type Code wrong", "tap OK", "tap OK", "type Code " + code, "tap OK", "tap OK");
            Assert.Contains("Label: 10000002", s[1]);
            Assert.Contains("Alert: エラー | ユーザーIDを入力して下さい", s[3]);
            Assert.Contains("Alert: エラー | 引継ぎコードを入力して下さい", s[6]);
            Assert.Contains("Alert: エラー | ユーザーIDまたは引継ぎコードが違います", s[9]);
            Assert.Contains("Alert: 確認 | 引継ぎに成功しました", s[12]);
            Assert.Contains("Label: 10000001", s[13]);
            Assert.NotEqual(code, Phone.InheritingCode(s[13]));
            // Taking over issues a new code, so the first phone's saved login is now rejected at
            // start-up.
            Assert.Contains("Alert: エラー | ユーザーIDまたは引継ぎコードが違います", phone.Run()[0]);
        }

        [Fact]
        public void ShopListsCoinsAndUnpaidStoreFailsAndCancels()
        {
            using var phone = new Phone();
            var s = phone.Run("tap マイページ", "tap PurchaseBtn", "tap 100枚", "tap OK", "back");
            // The 1200-coin pack shows as 1,200枚 with its price of 1,000 and the yen label.
            Assert.Contains("Label: 1,200枚\n        StackLayout\n          Label: 1,000\n          Label: 円", s[2]);
            // Without a billing that pays, the store purchase fails and the coin count stays at
            // 150.
            Assert.Contains("Alert: 確認 | 購入に失敗しました | [OK]", s[3]);
            Assert.Contains("Label: 150", s[5]);
            // Transaction 1, opened by the failed purchase, is no longer open, so confirming it
            // with a receipt is refused.
            Assert.Contains("取引が見つかりません", phone.Post("/purchase/coin", "{\"id\":1,\"userID\":10000001,\"receipt\":\"r\"}"));
        }

        [Fact]
        public void PayingStoreSavesReceiptConfirmsItAndAddsCoins()
        {
            using var phone = new Phone();
            // PayingBilling checks for this receipt file while the app verifies the purchase;
            // afterwards the file must be gone.
            var receipt = Path.Combine(Phone.InProcess(), "ReceiptData");
            WWWWrapper.BaseUrl = phone.Url;
            var billing = new PayingBilling(receipt);
            CrossInAppBilling.Current = billing;
            var output = new StringWriter();
            var context = SynchronizationContext.Current;
            ConsoleDevice.Run(() => new App(), new StringReader("tap マイページ\ntap PurchaseBtn\ntap 100枚\ntap OK\nback"), output);
            SynchronizationContext.SetSynchronizationContext(context);
            // Output is split on the console prompt "\n> ", so s[0] is the start screen and s[n]
            // follows the nth command.
            var s = output.ToString().Split("\n> ");
            Assert.True(billing.ReceiptSaved);
            Assert.False(File.Exists(receipt));
            Assert.Contains("Alert: 確認 | コインを購入しました", s[3]);
            // 150 starting coins plus the 100-coin pack gives 250.
            Assert.Contains("Label: 250", s[5]);
        }

        [Fact]
        public void LegalTextsComeFromServer()
        {
            using var phone = new Phone();
            var s = phone.Run("tap マイページ", "tap PurchaseBtn", "tap SettlementLabel", "back", "tap CommercialLabel");
            // The legal pages show titles from the app's text tables and bodies fetched from the
            // server.
            Assert.Contains("Label (TitleLabel): 資金決済法\n      Label (Text): 資金決済法に基づく表記\n前払式支払手段発行者", s[3]);
            Assert.Contains("Label (TitleLabel): 特定商取引法\n      Label (Text): 特定商取引法に基づく表記\n販売事業者", s[5]);
        }

        [Fact]
        public void ReceiptLeftUnconfirmedIsConfirmedAtNextLogin()
        {
            using var phone = new Phone();
            phone.Run();
            var id = phone.Post("/purchase/coin/pre", "{\"userID\":10000001,\"shopID\":1}");
            var folder = Path.Combine(phone.Data, "SelroTia");
            // Saves a receipt for a still-open transaction, as if an earlier purchase stopped
            // before confirmation. id[6..^1] cuts the number out of {"id":n}, so {"id":1} gives
            // "1".
            SaveDataUtil.Write(folder, new Data.ReceiptData { id = uint.Parse(id[6..^1]), SignedData = "signed", Signature = "signature" }, "etsmen_zero_receipt_data");
            var s = phone.Run("tap OK", "tap マイページ");
            // At start-up the app confirms the pending receipt and shows the purchase alert. The
            // coins become 150 + 100 = 250, and the receipt file is deleted.
            Assert.Contains("Alert: 確認 | コインを購入しました | [OK]", s[0]);
            Assert.Contains("Label: 250", s[2]);
            Assert.False(File.Exists(Path.Combine(folder, "ReceiptData")));
        }

        [Fact]
        public void AdminSwitchesServerAddress()
        {
            // With user 10000001 given to the phone as an admin, the environment button appears.
            // It still reads 本番環境 after the first tap and reads 開発環境 after the second.
            using var phone = new Phone("10000001");
            var s = phone.Run("tap マイページ", "tap EnvironmentBtn", "tap EnvironmentBtn");
            Assert.Contains("Button (EnvironmentBtn): 本番環境", s[1]);
            Assert.Contains("Button (EnvironmentBtn): 本番環境", s[2]);
            Assert.Contains("Button (EnvironmentBtn): 開発環境", s[3]);
        }

        [Fact]
        public void NoServerShowsCommunicationErrorAndAppGoesOn()
        {
            using var phone = new Phone(serve: false);
            var s = phone.Run("tap OK", "tap マイページ");
            // With no server, login fails with the communication error alert, yet after OK the
            // tabs still work.
            Assert.Contains("Alert: エラー | 通信に失敗しました | [OK]", s[0]);
            Assert.Contains("Tabs: チャット アルバム [マイページ]", s[2]);
        }

        [Fact]
        public void FailedLoginIsTriedAgainAtPullRefresh()
        {
            using var phone = new Phone();
            var server = phone.Url;
            // The phone is pointed at a local proxy placed in front of the real server.
            phone.Url = "http://127.0.0.1:" + Phone.FreePort();
            using var proxy = new HttpListener();
            proxy.Prefixes.Add(phone.Url + "/");
            proxy.Start();
            Task.Run(async () =>
            {
                using var client = new HttpClient();
                for (var first = true; proxy.IsListening; first = false)
                {
                    var context = proxy.GetContext();
                    // The first request, the start-up login, gets a bare 503; every later request
                    // is relayed to the real server with its status and body.
                    context.Response.StatusCode = 503;
                    if (!first)
                    {
                        var body = new StreamReader(context.Request.InputStream).ReadToEnd();
                        var response = await client.PostAsync(server + context.Request.RawUrl, new StringContent(body, Encoding.UTF8, "application/json"));
                        context.Response.StatusCode = (int)response.StatusCode;
                        await response.Content.CopyToAsync(context.Response.OutputStream);
                    }
                    context.Response.Close();
                }
            });
            var s = phone.Run("tap OK", "pull ItemsListView");
            Assert.Contains("Alert: エラー | 只今サーバーメンテナンス中です | [OK]", s[0]);
            // Pull refresh forces a new login, which now passes through the proxy, so the list
            // appears.
            Assert.Contains("放課後の約束", s[2]);
        }

        /// <summary>
        /// A billing double that always completes a purchase. While the app verifies the purchase,
        /// it records whether the receipt file already exists, letting the test check that the
        /// receipt is saved before the server confirms it.
        /// </summary>
        sealed class PayingBilling(string receipt) : IInAppBilling
        {
            public bool ReceiptSaved { get; private set; }

            public Task<bool> ConnectAsync(ItemType itemType) => Task.FromResult(true);
            public Task DisconnectAsync() => Task.CompletedTask;
            public Task<IEnumerable<InAppBillingPurchase>> GetPurchasesAsync(ItemType itemType, IInAppBillingVerifyPurchase verify) => Task.FromResult(Enumerable.Empty<InAppBillingPurchase>());
            public Task<InAppBillingPurchase> ConsumePurchaseAsync(string productId, string token) => Task.FromResult<InAppBillingPurchase>(null);
            public Task<bool> FinishTransaction(InAppBillingPurchase purchase) => Task.FromResult(true);

            public async Task<InAppBillingPurchase> PurchaseAsync(string productId, ItemType itemType, string payload, IInAppBillingVerifyPurchase verify)
            {
                ReceiptSaved = await verify.VerifyPurchase("signed", "signature") && File.Exists(receipt);
                return new InAppBillingPurchase { ProductId = productId, State = PurchaseState.Purchased };
            }
        }
    }
}
