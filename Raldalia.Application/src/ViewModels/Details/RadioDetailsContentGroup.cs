using Teltetec.Core.Domain.SearchBrowse.Model;

namespace Raldalia.Application.ViewModels.Details
{
    /// <summary>
    /// Custom VM for ease of display on radio details page
    /// </summary>
    public class RadioDetailsContentGroup : ContentGroup
    {
        private string _info;

        /// <summary>
        /// Raises property change through SetProperty so a bound view refreshes when the info text
        /// is set.
        /// </summary>
        public string Info
        {
            get { return _info; }
            set { SetProperty(ref _info, value); }
        }
    }
}
