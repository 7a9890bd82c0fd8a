// Stands in for the maker's missing Teltetec.Core.Domain.Account.Model.Persona.
using System.ComponentModel;
using Newtonsoft.Json;

namespace Teltetec.Core.Domain.Account.Model
{
    /// <summary>
    /// A listener profile of the account (v1/user/profiles). The account's own entry has a
    /// UserId and no ProfileUserId.
    /// </summary>
    public class Persona : INotifyPropertyChanged
    {
        private bool _isSelected;

        /// <summary>Raised when <see cref="IsSelected"/> changes.</summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>The profile id; null for the account's own entry.</summary>
        [JsonProperty("profile_user_id")]
        public string ProfileUserId { get; set; }

        /// <summary>The owning account id.</summary>
        [JsonProperty("user_id")]
        public string UserId { get; set; }

        /// <summary>First name.</summary>
        [JsonProperty("first_name")]
        public string FirstName { get; set; }

        /// <summary>Last name, may be null.</summary>
        [JsonProperty("last_name")]
        public string LastName { get; set; }

        /// <summary>Profile image URI, may be null.</summary>
        [JsonProperty("image_uri")]
        public string ImageUri { get; set; }

        /// <summary>First and last name joined with a space.</summary>
        [JsonIgnore]
        public string FullName => NameUtils.GetNameFromFirstLastNames(FirstName, LastName);

        /// <summary>Selection state in lists (not sent to the server).</summary>
        [JsonIgnore]
        public bool IsSelected
        {
            get { return _isSelected; }
            set
            {
                if (_isSelected == value)
                    return;
                _isSelected = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(IsSelected)));
            }
        }
    }
}
