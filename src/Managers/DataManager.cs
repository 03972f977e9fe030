/*
 * Process-wide holder of the account, settings and any pending purchase receipt. These are read
 * from local files on first use and kept in sync with the server. Login registers or logs in,
 * copies the returned coins, chats and bought images into properties, then resends any saved
 * coin-purchase receipt. The other Do methods each post one request and report an HttpException as
 * false or null instead of throwing. Listeners added through AddListener hear when a login starts,
 * when data changes and when the language changes.
 */
using System;
using System.Threading.Tasks;
using SelroTia.Data;
using SelroTia.Enum;
using SelroTia.Http;
using SelroTia.Http.Request;
using SelroTia.Http.Response;
using SelroTia.Models;
using SelroTia.Utils;
using Xamarin.Forms;
namespace SelroTia.Managers
{
	internal class DataManager
	{
		public event Action OnUpdateData;
		public event Action OnLoginStart;
		public event Action OnUpdateUI;
		public SelroTia.Enum.OperatingSystem OS
		{
			get
			{
				return this.m_platformInfo.OS;
			}
		}
		public UserData UserData { get; private set; }
		public SettingData SettingData { get; private set; }
		public ReceiptData ReceiptData { get; private set; }
		public uint Coin { get; private set; }
		public ChatListItem[] ChatList { get; private set; }
		public uint[] BuyImages { get; private set; }
		public uint ImagePrice { get; private set; }
		public bool IsAdmin { get; private set; }
		public static DataManager Inst
		{
			get
			{
				if (DataManager.m_inst == null)
				{
					DataManager.m_inst = new DataManager();
				}
				return DataManager.m_inst;
			}
		}
		private DataManager()
		{
			this.Load();
		}
		/// <summary>
		/// The m_platformInfo field initializer has already run when the constructor calls this. A
		/// missing settings record is replaced by defaults built from the platform language. User
		/// and receipt data may stay null; Login treats that as not yet registered, and
		/// DoPurchaseCoin as nothing pending.
		/// </summary>
		private void Load()
		{
			string filePath = this.m_platformInfo.FilePath;
			this.UserData = SaveDataUtil.Read<UserData>(filePath, "etsmen_zero_user_data");
			this.SettingData = (SaveDataUtil.Read<SettingData>(filePath, "etsmen_zero_setting_data") ?? new SettingData(this.m_platformInfo.Language));
			this.ReceiptData = SaveDataUtil.Read<ReceiptData>(filePath, "etsmen_zero_receipt_data");
		}
		public void UpdatePushNotification()
		{
			this.SettingData.isPushNotification = !this.SettingData.isPushNotification;
			this.SaveSettingData();
		}
		/// <summary>
		/// Overwrites all server-owned account state at once. Registration, login and inheriting
		/// all use it, since their responses derive from UserLoginResponse.
		/// </summary>
		private void Update(UserLoginResponse res)
		{
			this.Coin = res.coin;
			this.ChatList = res.chatList;
			this.BuyImages = res.buyImages;
			this.ImagePrice = res.imagePrice;
			this.IsAdmin = res.adminFlg;
		}
		private void SaveUserData()
		{
			SaveDataUtil.Write<UserData>(this.m_platformInfo.FilePath, this.UserData, "etsmen_zero_user_data");
		}
		/// <summary>
		/// Clearing m_lastLoginTime means the next Login is not skipped as recent and posts the new
		/// language.
		/// </summary>
		public void UpdateLanguage(Language language)
		{
			if (this.SettingData.language != language)
			{
				this.SettingData.language = language;
				this.SaveSettingData();
				this.m_lastLoginTime = null;
				this.OnUpdateUI?.Invoke();
			}
		}
		private void SaveSettingData()
		{
			SaveDataUtil.Write<SettingData>(this.m_platformInfo.FilePath, this.SettingData, "etsmen_zero_setting_data");
		}
		/// <summary>
		/// The receipt is written to disk so that Login can resend it through DoPurchaseCoin until
		/// the server accepts it.
		/// </summary>
		public void SaveReceipt(ReceiptData data)
		{
			SaveDataUtil.Write<ReceiptData>(this.m_platformInfo.FilePath, data, "etsmen_zero_receipt_data");
			this.ReceiptData = data;
		}
		/// <summary>
		/// OnLoginStart is wired to the listener's OnUpdateStart. Handlers are only ever added, so
		/// adding the same listener twice doubles every notification.
		/// </summary>
		internal void AddListener(IDataManager impl)
		{
			this.OnLoginStart += impl.OnUpdateStart;
			this.OnUpdateData += impl.OnUpdateData;
			this.OnUpdateUI += impl.OnUpdateUI;
		}
		public async Task Login()
		{
			// A login is skipped if one is running or the last attempt started under 30 minutes
			// ago. For example, a call 20 minutes later just waits one second and then raises
			// OnUpdateData with the data already held.
			bool isLoggedInRecently = this.m_lastLoginTime != null && DateTime.Now < this.m_lastLoginTime.Value.AddMinutes(30.0);
			if (this.m_isDoLogin || isLoggedInRecently)
			{
				// Polls every second until a running login finishes. The do-while waits at least
				// once, even when the call is only throttled.
				do
				{
					await Task.Delay(1000);
				}
				while (this.m_isDoLogin);
			}
			else
			{
				// Stamped before the request so that later callers are throttled at once. The
				// catch resets it so a failed login can be retried.
				this.m_lastLoginTime = DateTime.Now;
				Device.BeginInvokeOnMainThread(delegate
				{
					this.OnLoginStart?.Invoke();
				});
				this.m_isDoLogin = true;
				try
				{
					// No saved credentials means a first run. The server registers a new user, and
					// its id and password are saved before the account state is applied.
					if (this.UserData == null)
					{
						UserRegistResponse userRegistResponse = await new WWWWrapper(API.USER_REGIST).PostAsync<UserRegistResponse>(new UserRegistRequest
						{
							language = this.SettingData.language,
							os = this.m_platformInfo.OS
						});
						this.UserData = new UserData
						{
							id = userRegistResponse.userID,
							passwd = userRegistResponse.password
						};
						this.SaveUserData();
						this.Update(userRegistResponse);
					}
					else
					{
						UserLoginResponse res = await new WWWWrapper(API.USER_LOGIN).PostAsync<UserLoginResponse>(new UserLoginRequest
						{
							language = this.SettingData.language,
							password = this.UserData.passwd,
							userID = this.UserData.id
						});
						this.Update(res);
						// A saved receipt is a coin purchase the server has not yet confirmed. It
						// is resent after each successful login, and the user gets an alert when
						// DoPurchaseCoin returns true.
						bool flag6 = this.ReceiptData != null;
						if (flag6)
						{
							bool flag7 = await this.DoPurchaseCoin(this.ReceiptData.id);
							if (flag7)
							{
								await Application.Current.MainPage.DisplayAlert(TextExt.Get(SelroTia.Utils.Text.Confirm), TextExt.Get(SelroTia.Utils.Text.PurchaseComplete), TextExt.Get(SelroTia.Utils.Text.OK));
							}
						}
					}
				}
				catch (HttpException)
				{
					this.m_lastLoginTime = null;
				}
				finally
				{
					this.m_isDoLogin = false;
				}
			}
			// Reached after skipped logins and after HTTP failures as well as successes, so
			// listeners refresh in those cases too.
			Device.BeginInvokeOnMainThread(delegate
			{
				this.OnUpdateData?.Invoke();
			});
		}
		/// <summary>
		/// Moves an existing account onto this device. The password from the response, not the
		/// entered code, is saved with the given id.
		/// </summary>
		public async Task<bool> DoInheriting(uint userID, string code)
		{
			try
			{
				UserInheritingResponse userInheritingResponse = await new WWWWrapper(API.USER_INHERITING).PostAsync<UserInheritingResponse>(new UserInheritingRequest
				{
					userID = userID,
					password = code,
					language = this.SettingData.language,
					os = this.OS
				});
				this.UserData = new UserData
				{
					id = userID,
					passwd = userInheritingResponse.password
				};
				this.SaveUserData();
				this.Update(userInheritingResponse);
				Device.BeginInvokeOnMainThread(delegate
				{
					this.OnUpdateData?.Invoke();
				});
			}
			catch (HttpException)
			{
				return false;
			}
			return true;
		}
		public async Task<bool> DoPurchaseImage(uint id)
		{
			bool result;
			try
			{
				WWWWrapper wwwWrapper = new WWWWrapper("/purchase/image");
				PurchaseImageResponse purchaseImageResponse = await wwwWrapper.PostAsync<PurchaseImageResponse>(new PurchaseImageRequest
				{
					userID = this.UserData.id,
					imageID = id
				});
				this.Coin = purchaseImageResponse.coin;
				// Appends the image id to a copy one element longer; for example, {3, 7} and id 9
				// give {3, 7, 9}. The coin balance comes from the server.
				uint[] buyImages = this.BuyImages;
				Array.Resize<uint>(ref buyImages, buyImages.Length + 1);
				buyImages[buyImages.Length - 1] = id;
				this.BuyImages = buyImages;
				Device.BeginInvokeOnMainThread(delegate
				{
					bool flag = this.OnUpdateData != null;
					if (flag)
					{
						this.OnUpdateData();
					}
				});
			}
			catch (HttpException)
			{
				result = false;
				return result;
			}
			result = true;
			return result;
		}
		public async Task<bool> DoFavoriteChange(uint storyID, SelroTia.Enum.Favorite favorite)
		{
			try
			{
				await new WWWWrapper(API.FAVORITE).PostAsync(new FavoriteRequest
				{
					userID = this.UserData.id,
					storyID = storyID,
					favorite = favorite
				});
			}
			catch (HttpException)
			{
				return false;
			}
			return true;
		}
		/// <summary>
		/// Returns null on HttpException, so callers must check before reading shopDataList.
		/// </summary>
		public async Task<PurchaseListResponse> DoPurchaseList()
		{
			PurchaseListResponse result;
			try
			{
				WWWWrapper wwwWrapper = new WWWWrapper("/purchase/list");
				result = await wwwWrapper.PostAsync<PurchaseListResponse>(new PurchaseListRequest
				{
					userID = this.UserData.id
				});
			}
			catch (HttpException)
			{
				result = null;
			}
			return result;
		}
		public async Task<ChatGetResponse> DoChatGet(uint storyID)
		{
			try
			{
				return await new WWWWrapper(API.CHAT_GET).PostAsync<ChatGetResponse>(new ChatGetRequest
				{
					userID = this.UserData.id,
					storyID = storyID,
					language = this.SettingData.language
				});
			}
			catch (HttpException)
			{
				return null;
			}
		}
		public async Task<PurchaseCoinPreResponse> DoPurchaseCoinPre(uint id)
		{
			PurchaseCoinPreResponse result;
			try
			{
				WWWWrapper wwwWrapper = new WWWWrapper("/purchase/coin/pre");
				result = await wwwWrapper.PostAsync<PurchaseCoinPreResponse>(new PurchaseCoinPreRequest
				{
					userID = this.UserData.id,
					shopID = id
				});
			}
			catch (HttpException)
			{
				result = null;
			}
			return result;
		}
		public async Task<bool> DoPurchaseCoin(uint id)
		{
			// With no saved receipt there is nothing to send, so the method reports success
			// without making a request.
			bool flag = this.ReceiptData == null;
			bool result;
			if (flag)
			{
				result = await Task.FromResult<bool>(true);
			}
			else
			{
				try
				{
					WWWWrapper wwwWrapper = new WWWWrapper("/purchase/coin");
					PurchaseCoinResponse purchaseCoinResponse = await wwwWrapper.PostAsync<PurchaseCoinResponse>(new PurchaseCoinRequest
					{
						id = id,
						userID = this.UserData.id,
						receipt = this.ReceiptData.ReceiptJson
					});
					this.Coin = purchaseCoinResponse.coin;
					// The receipt file and property are cleared only after the server accepts the
					// receipt, so an HTTP failure keeps it for the next Login.
					SaveDataUtil.Delete<ReceiptData>(this.m_platformInfo.FilePath);
					this.ReceiptData = null;
					this.OnUpdateData();
				}
				catch (HttpException)
				{
					result = false;
					return result;
				}
				catch (Exception exc)
				{
					bool flag2 = await Application.Current.MainPage.DisplayAlert(TextExt.Get(SelroTia.Utils.Text.Error), TextExt.Get(SelroTia.Utils.Text.CommunicationError), TextExt.Get(SelroTia.Utils.Text.Retry), TextExt.Get(SelroTia.Utils.Text.Cancel));
					bool flag3 = flag2;
					if (flag3)
					{
						return await this.DoPurchaseCoin(id);
					}
					throw exc;
				}
				result = true;
			}
			return result;
		}
		/// <summary>
		/// HttpException is swallowed, so the caller cannot tell whether the cancel reached the
		/// server.
		/// </summary>
		public async Task DoPurchaseCoinCancel(uint id)
		{
			try
			{
				WWWWrapper wwwWrapper = new WWWWrapper("/purchase/coin/cancel");
				await wwwWrapper.PostAsync(new PurchaseCoinCancelRequest
				{
					id = id,
					userID = this.UserData.id
				});
			}
			catch (HttpException)
			{
			}
		}
		public async Task<OtherGetDataResponse> DoOtherGetData(OtherGetDataType type)
		{
			try
			{
				return await new WWWWrapper(API.OTHER_GET_DATA).PostAsync<OtherGetDataResponse>(new OtherGetDataRequest
				{
					type = type,
					language = this.SettingData.language
				});
			}
			catch (HttpException)
			{
				return null;
			}
		}
		private static DataManager m_inst;
		private bool m_isDoLogin;
		private DateTime? m_lastLoginTime;
		private IPlatformInfo m_platformInfo = DependencyService.Get<IPlatformInfo>(DependencyFetchTarget.GlobalInstance);
	}
}
