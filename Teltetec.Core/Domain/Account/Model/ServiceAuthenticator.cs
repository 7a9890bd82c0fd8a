// Stands in for the maker's missing Teltetec.Core.Domain.Account.Model.IServiceAuthenticator
// (implemented on the platform side by Teltetec.DroidHelpers ServiceAuthenticator).
using System;
using System.Threading.Tasks;

namespace Teltetec.Core.Domain.Account.Model
{
    /// <summary>
    /// The platform's web sign-in screen for linking a music service.
    /// </summary>
    public interface IServiceAuthenticator
    {
        /// <summary>
        /// Shows <paramref name="startUri"/> in a web view and follows its navigation until it reaches
        /// an address starting with <paramref name="redirectUri"/>, then closes the screen and returns
        /// that full address (with its query). Returns null when the user closes the screen first.
        /// </summary>
        Task<Uri> Authenticate(Uri startUri, Uri redirectUri);
    }
}
