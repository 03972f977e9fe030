// Stand-in for the SelroTia story API server (https://api.story.example), which can't be had here:
// users, favourites, read stories, bought images and coin transactions kept in memory, stories and texts from data.json.
using System.Security.Cryptography;
using System.Text.Json;

var builder = WebApplication.CreateBuilder(args);
builder.Logging.SetMinimumLevel(LogLevel.Warning);
var app = builder.Build();
var data = JsonSerializer.Deserialize<StoryData>(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "data.json")), new JsonSerializerOptions { PropertyNameCaseInsensitive = true });
var admins = (app.Configuration["admins"] ?? "").Split(',', StringSplitOptions.RemoveEmptyEntries).Select(uint.Parse).ToHashSet();
var users = new Dictionary<uint, User>();
var transactions = new Dictionary<uint, Transaction>();
var placeholder = Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAAC0lEQVR4nGNgAAIAAAUAAXpeqz8AAAAASUVORK5CYII=");
var messages = new Dictionary<string, string[]>
{
    ["user"] = ["ユーザーが見つかりません", "找不到用戶"],
    ["password"] = ["ユーザーIDまたは引継ぎコードが違います", "用戶ID或引繼碼錯誤"],
    ["story"] = ["ストーリーが見つかりません", "找不到故事"],
    ["image"] = ["購入できない画像です", "無法購買此圖片"],
    ["bought"] = ["購入済みの画像です", "已購買此圖片"],
    ["coin"] = ["コインが不足しています", "金幣不足"],
    ["product"] = ["商品が見つかりません", "找不到商品"],
    ["transaction"] = ["取引が見つかりません", "找不到交易"],
    ["receipt"] = ["レシートがありません", "沒有收據"],
};

uint Number(JsonElement body, string name) => body.TryGetProperty(name, out var value) && value.ValueKind == JsonValueKind.Number ? value.GetUInt32() : 0;
string Localize(string[] texts, int language) => texts?[language == 2 ? 1 : 0];
IResult Refuse(string key, int language) => Results.Json(new { errorMsg = Localize(messages[key], language) }, statusCode: 400);
string NewPassword() => new string(Enumerable.Range(0, 8).Select(_ => "abcdefghijkmnpqrstuvwxyz23456789"[RandomNumberGenerator.GetInt32(32)]).ToArray());
bool IsPaidImage(uint id) => data.Stories.SelectMany(story => story.Chats).Any(chat => chat.ChatType == 3 && chat.ImageID == id);

Dictionary<string, object> Answer(User user) => new()
{
    ["coin"] = user.Coin,
    ["chatList"] = data.Stories.Select(story => new { id = story.Id, title = Localize(story.Title, user.Language), favorite = user.Favorites.Contains(story.Id) ? 1 : 2, readFlg = user.Read.Contains(story.Id) }),
    ["buyImages"] = user.Images,
    ["imagePrice"] = data.ImagePrice,
    ["adminFlg"] = admins.Contains(user.Id),
};

// Runs a request of a known user under one lock; language 0 keeps the user's last language.
void MapUser(string path, Func<JsonElement, User, IResult> handle) => app.MapPost(path, (JsonElement body) =>
{
    lock (users)
    {
        var language = (int)Number(body, "language");
        if (!users.TryGetValue(Number(body, "userID"), out var user))
            return Refuse("user", language);
        user.Language = language == 0 ? user.Language : language;
        return handle(body, user);
    }
});

app.MapPost("/user/regist", (JsonElement body) =>
{
    lock (users)
    {
        var user = new User { Id = 10000001 + (uint)users.Count, Password = NewPassword(), Coin = data.StartCoin, Language = (int)Number(body, "language") };
        users[user.Id] = user;
        var answer = Answer(user);
        answer["userID"] = user.Id;
        answer["password"] = user.Password;
        return Results.Json(answer);
    }
});
MapUser("/user/login", (body, user) => body.GetProperty("password").GetString() == user.Password ? Results.Json(Answer(user)) : Refuse("password", user.Language));
MapUser("/user/inheriting", (body, user) =>
{
    if (body.GetProperty("password").GetString() != user.Password)
        return Refuse("password", user.Language);
    user.Password = NewPassword();
    var answer = Answer(user);
    answer["password"] = user.Password;
    return Results.Json(answer);
});
MapUser("/favorite", (body, user) =>
{
    if (Number(body, "favorite") == 1)
        user.Favorites.Add(Number(body, "storyID"));
    else
        user.Favorites.Remove(Number(body, "storyID"));
    return Results.Json(new { });
});
MapUser("/chat/get", (body, user) =>
{
    var story = data.Stories.FirstOrDefault(s => s.Id == Number(body, "storyID"));
    if (story == null)
        return Refuse("story", user.Language);
    user.Read.Add(story.Id);
    var answer = Answer(user);
    answer["dataList"] = story.Chats.Select(chat => new { actorID = chat.ActorID, name = Localize(chat.Name, user.Language), iconPos = chat.IconPos, chatType = chat.ChatType, text = Localize(chat.Text, user.Language), image = new { id = chat.ImageID }, stampID = chat.StampID });
    return Results.Json(answer);
});
MapUser("/purchase/image", (body, user) =>
{
    var id = Number(body, "imageID");
    if (!IsPaidImage(id))
        return Refuse("image", user.Language);
    if (user.Images.Contains(id))
        return Refuse("bought", user.Language);
    if (user.Coin < data.ImagePrice)
        return Refuse("coin", user.Language);
    user.Coin -= data.ImagePrice;
    user.Images.Add(id);
    return Results.Json(new { coin = user.Coin });
});
MapUser("/purchase/list", (body, user) => Results.Json(new { shopDataList = data.Shop }));
MapUser("/purchase/coin/pre", (body, user) =>
{
    var product = data.Shop.FirstOrDefault(p => p.Id == Number(body, "shopID"));
    if (product == null)
        return Refuse("product", user.Language);
    var transaction = new Transaction(1 + (uint)transactions.Count, user.Id, product);
    transactions[transaction.Id] = transaction;
    return Results.Json(new { id = transaction.Id });
});
MapUser("/purchase/coin/cancel", (body, user) =>
{
    if (!transactions.TryGetValue(Number(body, "id"), out var transaction) || transaction.UserId != user.Id || !transaction.Open)
        return Refuse("transaction", user.Language);
    transaction.Open = false;
    return Results.Json(new { });
});
MapUser("/purchase/coin", (body, user) =>
{
    if (!transactions.TryGetValue(Number(body, "id"), out var transaction) || transaction.UserId != user.Id || !transaction.Open)
        return Refuse("transaction", user.Language);
    if (string.IsNullOrEmpty(body.TryGetProperty("receipt", out var receipt) ? receipt.GetString() : null))
        return Refuse("receipt", user.Language);
    transaction.Open = false;
    user.Coin += transaction.Product.Coin;
    return Results.Json(new { coin = user.Coin });
});
app.MapPost("/other/get_data", (JsonElement body) =>
{
    var type = Number(body, "type");
    return data.Texts.TryGetValue(type.ToString(), out var text) ? Results.Json(new { id = type, text = Localize(text, (int)Number(body, "language")) }) : Results.Json(new { errorMsg = "unknown type" }, statusCode: 400);
});
app.MapGet("/data/image", (uint id) => Results.File(placeholder, "image/png"));
app.MapGet("/data/stamp", (uint id) => Results.File(placeholder, "image/png"));
app.Run();

record Chat(uint ActorID, string[] Name, int IconPos, int ChatType, string[] Text, uint ImageID, uint StampID);
record Story(uint Id, string[] Title, Chat[] Chats);
record Product(uint Id, string PurchaseID, uint Coin, uint Price);
record StoryData(uint ImagePrice, uint StartCoin, Story[] Stories, Product[] Shop, Dictionary<string, string[]> Texts);
record Transaction(uint Id, uint UserId, Product Product)
{
    public bool Open { get; set; } = true;
}

class User
{
    public uint Id;
    public string Password;
    public uint Coin;
    public int Language;
    public HashSet<uint> Favorites = [];
    public HashSet<uint> Read = [];
    public List<uint> Images = [];
}
