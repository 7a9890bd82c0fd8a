/*
 * Gives the third-party software screen its title and, on each call, hands the view the license
 * text as HTML from the injected ILicenseTextLawyer.
 */
namespace Raldalia.Application.ViewModels.About
{
    using Raldalia.Core.Domain.About;
    using Raldalia.Core.Domain.Strings;

    public class ThirdPartySoftwareViewModel : ViewModelBase
    {
        private readonly ILicenseTextLawyer _licenseLawyer;

        public ThirdPartySoftwareViewModel(ILicenseTextLawyer licenseLawyer)
        {
            _licenseLawyer = licenseLawyer;

            ViewTitle = Translation.about_app_thirdparty;
        }

        public string LoadLicenseTextHtml()
        {
            return _licenseLawyer.LoadLicenseTextHtml();
        }
    }
}
