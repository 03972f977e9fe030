/*
 * A coin pack on sale, with display strings localized through the Text extension for the shop
 * list.
 */
using SelroTia.Utils;

namespace SelroTia.Models
{
    public class ShopItem
    {
        public uint id;
        public string purchaseID;
        public uint coin;
        public uint price;

        public uint Id { get { return id; } }
        public string PurchaseID { get { return purchaseID; } }
        public string ImageName { get { return "coin_01"; } }
        /// <summary>
        /// The format groups thousands with commas and shows no decimals, then appends the
        /// localized count word: 1200 coins gives "1,200" followed by the Sheet text.
        /// </summary>
        public string CoinNumber { get { return string.Format("{0:#,0}{1}", coin, Text.Sheet.Get()); } }
        public uint Price { get { return price; } }
        public string Yen { get { return Text.Yen.Get(); } }
    }
}
