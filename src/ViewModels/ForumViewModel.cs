/*
 * Backs one discussion thread, addressed by a sanitised form of its key. Sending posts through
 * ApiMessages and then reloads the whole thread. The author name comes from the signed-in user of
 * the shared MainViewModel and is read once at construction. The picture link is read at each
 * send.
 */
using PetanqueCalendriers.ViewModels;
using PetanqueCalendriers.Models.SheetsApi;
using PetanqueCalendriers.Services;
using PetanqueCalendriers.ViewModels.SocialLogin;
using System;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;
using System.Web;

namespace PetanqueCalendriers.ViewModels
{
    public class ForumViewModel : BaseViewModel
    {
        private ObservableCollection<object> _messages;
        private readonly MainViewModel _mainViewModel;
        private readonly string _authUser;

        public ForumViewModel(MainViewModel mainViewModel, string titre, string soustitre, string key)
        {
            Titre = titre;
            Soustitre = soustitre;
            Key = key;
            Messages = new ObservableCollection<object>();

            _mainViewModel = mainViewModel;
            UserProfile userP = mainViewModel.SocialLoginViewModel.CurrentUser;
            // CurrentUser must already be set here, since its Prenom and Nom are read immediately.
            _authUser = userP.Prenom + ' ' + userP.Nom;

            SendMessageCommand = new Command(async (param) => await SendMessage(param));
            LoadMoreCommand = new Command(async () => await LoadMore());
        }

        private async Task SendMessage(object param)
        {
            var message = param as string;
            // A null, non-string or empty parameter posts nothing.
            if (string.IsNullOrEmpty(message))
                return;

            await ApiMessages.Post(_authUser, message, _mainViewModel.SocialLoginViewModel.CurrentUser.PictureLink, DateTime.Now, KeyForDB);
            // After posting, the whole list is fetched again rather than the message being
            // appended locally.
            await LoadMessages();
        }

        public ICommand SendMessageCommand { get; set; }
        public ICommand LoadMoreCommand { get; set; }

        public ObservableCollection<object> Messages
        {
            get => _messages;
            set
            {
                _messages = value;
            }
        }

        public string Titre { get; private set; }
        public string Soustitre { get; private set; }
        public string Key { get; private set; }

        /// <summary>
        /// Slashes become underscores and colons are dropped, then accents are stripped and the
        /// result is URL-encoded: "A/B: Été" gives "A_B Ete", sent as "A_B+Ete".
        /// </summary>
        public string KeyForDB
        {
            get { return HttpUtility.UrlEncode(RemoveDiacritics(Key.Replace("/", "_").Replace(":", ""))); }
        }
        /// <summary>
        /// Decomposes to FormD so accents become separate combining marks, drops those marks, then
        /// recomposes, so "é" becomes "e".
        /// </summary>
        static string RemoveDiacritics(string text)
        {
            string normalizedText = text.Normalize(NormalizationForm.FormD);
            StringBuilder sb = new StringBuilder();

            foreach (char ch in normalizedText)
                if (CharUnicodeInfo.GetUnicodeCategory(ch) != UnicodeCategory.NonSpacingMark)
                    sb.Append(ch);

            return sb.ToString().Normalize(NormalizationForm.FormC);
        }

        public async Task LoadMore()
        {
            IsBusy = true;
            await LoadMessages();
            IsBusy = false;
        }

        /// <summary>
        /// The fetch is awaited before clearing, so the old messages stay visible until the new
        /// ones arrive.
        /// </summary>
        public async Task LoadMessages()
        {
            var messages = await ApiMessages.Get(KeyForDB);
            Messages.Clear();
            foreach (var message in messages)
                Messages.Add(message);
        }
    }
}
