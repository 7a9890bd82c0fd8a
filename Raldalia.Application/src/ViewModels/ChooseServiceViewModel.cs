/*
 * Lets the user pick one of the content services and reports the pick. Services is refilled from
 * Content.Services each time the view appears, filtered by the flag set in Init; choosing one
 * stores it in Content, publishes ServiceChosenMessage and closes the view.
 */
using System.Linq;
using System.Threading.Tasks;

using MvvmCross.Core.ViewModels;
using MvvmCross.Plugins.Messenger;

using Teltetec.Core.Domain.SearchBrowse;
using Teltetec.Core.Domain.SearchBrowse.Model;

using Raldalia.Core.Domain.Content.Model;

using Teltetec.Core.Infrastructure.Logging;


namespace Raldalia.Application.ViewModels
{
    public class ChooseServiceViewModel : ViewModelBase
    {
        private readonly IMvxMessenger _messenger;

        private MvxCommand<ServiceFilter> _serviceSelectedCommand;
        private bool _hideAllOption = false;

        public MvxObservableCollection<ServiceFilter> Services { get; } = new MvxObservableCollection<ServiceFilter>();

        public ChooseServiceViewModel(IContentSearch content, IMvxMessenger messenger)
        {
            _messenger = messenger;
            Content = content;

            foreach (var service in Content.Services)
            {
                Logger.Debug("chooseServiceViewModel Servicefilter:" + service.DisplayName + "--" + service.Filter.Id);
            }
        }

        public override bool SupportsMiniPlayer => false;
        public override bool SupportsUpdatePrompt => false;

        public IContentSearch Content { get; private set; }

        public MvxCommand<ServiceFilter> ServiceSelectedCommand
        {
            get
            {
                // Created on first read and reused after.
                return _serviceSelectedCommand ?? (_serviceSelectedCommand = new MvxCommand<ServiceFilter>(OnServiceSelectedCommand));
            }
        }

        /// <summary>
        /// Only OnAppearing reads this flag, so it takes effect on the next refill.
        /// </summary>
        public void Init(bool hideall)
        {
            _hideAllOption = hideall;
        }

        public override Task OnAppearing()
        {
            // Each branch drops one kind of entry: with the flag set the all-services entry goes
            // and any idaddy entry stays; without it the idaddy entry goes and the all-services
            // entry stays.
            if (_hideAllOption)
            {
                Services.ReplaceWith(Content.Services.Where(s => s.Filter.Id != ContentSearch.AllServicesId));
            }
            else
            {
                Services.ReplaceWith(Content.Services.Where(s => s.Filter.Id != "idaddy"));
            }
            return base.OnAppearing();
        }

        private void OnServiceSelectedCommand(ServiceFilter service)
        {
            // The selection is stored in Content before the message is published and the view
            // closes.
            Content.ServiceSelected(service);
            _messenger.Publish(new ServiceChosenMessage(this));
            Close(this);
        }
    }
}
