/*
 * Holds the messages of one chat in an observable collection; a null array starts it empty.
 */
using SelroTia.Models;
using SelroTia.Views;
using System.Collections.ObjectModel;
using Xamarin.Forms;

namespace SelroTia.ViewModels
{
    public class ChatViewModel : BaseViewModel
    {
        public ObservableCollection<ChatItem> Items { get; set; }

        public ChatViewModel(ChatItem[] items = null)
        {

            Items = new ObservableCollection<ChatItem>(items ?? new ChatItem[0]);

        }
    }
}
