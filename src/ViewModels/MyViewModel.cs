/*
 * View model for the user's page. It lists the languages for a picker with the saved one
 * preselected, and exposes UserID, Coin and Code for binding, each notifying on change.
 */
using SelroTia.Managers;
using SelroTia.Models;
using SelroTia.Views;
using System;
using System.Collections.ObjectModel;
using System.Net.Http;
using Xamarin.Forms;

namespace SelroTia.ViewModels
{
    public class MyViewModel : BaseViewModel
    {
        private PickerModel m_selectedItem;

        public ObservableCollection<PickerModel> Languages { get; }
        public PickerModel SelectedItem
        {
            get { return m_selectedItem; }
            set
            {
                // Compares PickerModel objects by reference; SetProperty also skips equal values.
                if (value != m_selectedItem)
                {
                    SetProperty(ref m_selectedItem, value);
                }
            }
        }
        private uint m_userID;
        private uint m_coin;
        private string m_code;

        public uint UserID
        {
            get { return m_userID; }
            set { SetProperty(ref m_userID, value); }
        }
        public uint Coin
        {
            get { return m_coin; }
            set { SetProperty(ref m_coin, value); }
        }
        public string Code
        {
            get { return m_code; }
            set { SetProperty(ref m_code, value); }
        }
        public Command LoadItemsCommand { get; set; }

        public MyViewModel()
        {
            Languages = new ObservableCollection<PickerModel>();
            foreach (Language language in System.Enum.GetValues(typeof(Language)))
            {
                // Enum values whose Name() is null or empty are left out of the picker.
                if (string.IsNullOrEmpty(language.Name()))
                {
                    continue;
                }
                var model = new PickerModel()
                {
                    Id = (int)language,
                    Title = language.Name()
                };
                Languages.Add(model);
                if (DataManager.Inst.SettingData.language == language)
                {
                    // Set through the field, so construction raises no PropertyChanged. If no
                    // language matches the saved setting, SelectedItem stays null.
                    m_selectedItem = model;
                }
            }
        }
    }
}
