/*
 * Shows the country dialing codes from the mobile country mapping and reports the user's choice to
 * other view models. The list is reloaded each time the view appears. Selecting an entry publishes
 * a CountryCodeSelectedMessage through the messenger and then closes this screen, so subscribers
 * get the chosen pair without holding a reference to this view model.
 */
using System;
using System.Collections.Generic;
using Teltetec.Core.Domain.Account.Model;
using MvvmCross.Core.ViewModels;
using MvvmCross.Plugins.Messenger;
using Newtonsoft.Json;
using Raldalia.Core.Domain.Strings;
using System.Threading.Tasks;

namespace Raldalia.Application.ViewModels.Account
{
    public class CountryDialingCodeViewModel : ViewModelBase
    {

        private readonly IMobileCountryMapping _countryCodeMapping;
        private readonly IMvxMessenger _messenger;
        private IDictionary<string, string> _countryCodes;
        private MvxCommand<KeyValuePair<string,string>> _itemSelectedCommand;

        public CountryDialingCodeViewModel(IMobileCountryMapping countryCodeMapping, IMvxMessenger messenger)
        {
            _countryCodeMapping = countryCodeMapping;
            _messenger = messenger;
            ViewTitle = Translation.signup_phone_country_code_title;
        }

        public IDictionary<string, string> CountryCodes
        {
            get { return _countryCodes; }
            set { SetProperty(ref _countryCodes, value); }
        }

        public override bool SupportsMiniPlayer
        {
            get { return false; }
        }

        public MvxCommand<KeyValuePair<string,string>> ItemSelectedCommand
        {
            get { return _itemSelectedCommand ?? (_itemSelectedCommand = new MvxCommand<KeyValuePair<string, string>>(OnItemSelected)); }
        }

        public override async Task OnAppearing()
        {
            // IsBusy stays true across the base appearance work and the mapping load, and is
            // cleared only if neither of them throws.
            IsBusy = true;
            await base.OnAppearing();
            CountryCodes = _countryCodeMapping.GetMapping();
            IsBusy = false;
        }

        private void OnItemSelected(KeyValuePair<string, string> item)
        {
            // The selected key/value pair is passed through unchanged in the message.
            _messenger.Publish(new CountryCodeSelectedMessage(this)
            {
                SelectedItem = item
            });
            Close(this);
        }
    }

    public class CountryCodeSelectedMessage : MvxMessage
    {

        public CountryCodeSelectedMessage(object sender)
            : base(sender)
        { }

        /// <summary>
        /// Set through an object initializer after construction; holds the entry exactly as it
        /// appeared in CountryCodes.
        /// </summary>
        public KeyValuePair<string, string> SelectedItem { get; set; }

    }

}
