/*
 * Help screen listing the support questions from the support library, followed by a row leading to
 * the support website. Loading happens on the first appearance or through the reload command; a
 * failed or empty load sets ShowError. Selecting a question opens the guide for one specific
 * question and the question view for the rest; SupportQuestionViewModel gets the question and
 * answer through navigation parameters.
 */
using System;
using System.Linq;
using System.Threading.Tasks;

using MvvmCross.Core.ViewModels;
using MvvmCross.Plugins.WebBrowser;

using Raldalia.Core.Domain.Support.Model;
using Raldalia.Core.Domain.Strings;

using Teltetec.Core.Infrastructure.Logging;

using Raldalia.Application.ViewModels.FTU;

namespace Raldalia.Application.ViewModels.Support
{
    public partial class SupportViewModel : ViewModelBase
    {
        private readonly ISupportLibrary _supportLibrary;
        private readonly IMvxWebBrowserTask _webBrowser;

        private MvxCommand<object> _itemSelectedCommand;
        private MvxAsyncCommand _reloadViewCommand;

        /// <summary>
        /// Cleared at the start of each reload and set when loading throws or yields no items.
        /// </summary>
        private bool _showError;

        public MvxObservableCollection<SupportItem> Items { get; } = new MvxObservableCollection<SupportItem>();

        public SupportViewModel(ISupportLibrary supportLibrary, IMvxWebBrowserTask webBrowser)
        {
            _supportLibrary = supportLibrary;
            _webBrowser = webBrowser;

            ViewTitle = Translation.menu_help;
        }

        public MvxCommand<object> ItemSelectedCommand => _itemSelectedCommand ?? (_itemSelectedCommand = new MvxCommand<object>(OnItemSelectedCommand));

        public MvxAsyncCommand ReloadViewCommand => _reloadViewCommand ?? (_reloadViewCommand = new MvxAsyncCommand(OnReloadViewCommand));

        public bool ShowError
        {
            get { return _showError; }
            set { SetProperty(ref _showError, value); }
        }

        public override async Task OnAppearing()
        {
            await base.OnAppearing();

            // A filled list is kept on later appearances; only ReloadViewCommand refetches it
            // then.
            if (Items?.Count > 0)
            {
                return;
            }

            await OnReloadViewCommand();
        }

        /// <summary>
        /// Fetches the documentation (the cached copy when the fetch fails) and lists every
        /// section's items, followed by the row that leads to the support site; shows the error
        /// state, with its reload button, when nothing could be loaded.
        /// </summary>
        private async Task OnReloadViewCommand()
        {
            IsBusy = true;
            ShowError = false;
            try
            {
                var documentation = await _supportLibrary.GetDocumentation(false);
                // Null sections and sections without items are skipped, and items keep section
                // order. Example: sections with 2, no and 1 items give 3 items, then 4 with the
                // footer row.
                var items = documentation?.Sections?.Where(s => s?.Items != null).SelectMany(s => s.Items).ToList();
                // The footer is not added on its own, and the shown list stays unchanged.
                if (items == null || items.Count == 0)
                {
                    ShowError = true;
                    return;
                }

                items.Add(new SupportLastResort { Header = Translation.support_footer_text });
                InvokeOnMainThread(() => Items.ReplaceWith(items));
            }
            catch (Exception ex)
            {
                Logger.Error($"Loading support documentation failed: {ex}");
                ShowError = true;
            }
            finally
            {
                // Runs on every path, including the early return and a thrown exception.
                IsBusy = false;
            }
        }

        private void OnItemSelectedCommand(object item)
        {
            if (item is SupportQuestion question)
            {
                // Only a question whose text equals this literal exactly opens the guide, as a
                // visit that is neither first use nor a new user.
                if (((SupportQuestion)item).Question == "Raldalia Music的基本操作是什么？")
                {
                    Logger.Debug("open  --  guider");
                    ShowViewModel<GuiderViewModel>(new { IsFtu = false, IsNewUser = false });
                }
                else
                {
                    ShowViewModel<SupportQuestionViewModel>(SupportQuestionViewModel.GetParameters(question));
                }
            }
            else if (item is SupportLastResort lastResort)
            {
                // The footer row opens the support site in the browser.
                _webBrowser.ShowWebPage("https://www.speaker-support.example/support");
            }
        }
    }

    public class SupportQuestionViewModel : ViewModelBase
    {
        public string Question { get; set; }
        public string Answer { get; set; }

        /// <summary>
        /// The anonymous object's property names match Init's parameters, which MvvmCross fills
        /// from them on navigation.
        /// </summary>
        public static object GetParameters(SupportQuestion question) => new { question = question.Question, answer = question.Answer }; 

        public void Init(string question, string answer)
        {
            Question = question;
            Answer = answer;
        }
    }
}
