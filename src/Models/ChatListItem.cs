/*
 * One story entry in the chat list. It tracks read and favourite state and turns the favourite
 * state into the icon name that the list cell shows.
 */
using System.ComponentModel;
using SelroTia.Enum;

namespace SelroTia.Models
{
    public class ChatListItem : INotifyPropertyChanged
    {
        public uint id;
        public string title;
        public Favorite favorite;
        public bool readFlg;

        public event PropertyChangedEventHandler PropertyChanged;

        public uint Id { get { return id; } }
        public string Title { get { return title; } }
        public Favorite Favorite { get { return favorite; } }
        public bool IsFavorite { get { return favorite == Favorite.Registed; } }
        public bool IsRead { get { return readFlg; } }
        public string ImageName { get { return IsFavorite ? "favorite_on.png" : "favorite_off.png"; } }

        /// <summary>
        /// Flips between Registed and Unregistered, then raises PropertyChanged for ImageName only,
        /// so a binding on ImageName refreshes its icon while bindings on IsFavorite or Favorite
        /// get no notice. Only local state changes; nothing is sent to the server here.
        /// </summary>
        public void SiwtchFavorite()
        {
            favorite = IsFavorite ? Favorite.Unregistered : Favorite.Registed;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(ImageName)));
        }
    }
}
