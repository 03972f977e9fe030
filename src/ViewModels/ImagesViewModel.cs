/*
 * Exposes a collection of ShopItem for binding and a LoadItemsCommand. The command's lambda awaits
 * ExecuteLoadItemsCommand, which adapts the async method to Command's synchronous action.
 */
using SelroTia.Managers;
using SelroTia.Models;
using SelroTia.Utils;
using System;
using System.Collections.ObjectModel;
using System.Net.Http;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace SelroTia.ViewModels
{
    public class ImagesViewModel : BaseViewModel
    {
        public ObservableCollection<ShopItem> Items { get; set; }
        public Command LoadItemsCommand { get; set; }

        public ImagesViewModel()
        {
            Items = new ObservableCollection<ShopItem>();
            LoadItemsCommand = new Command(async () => await ExecuteLoadItemsCommand());
        }

        async Task ExecuteLoadItemsCommand()
        {
        }
    }
}
