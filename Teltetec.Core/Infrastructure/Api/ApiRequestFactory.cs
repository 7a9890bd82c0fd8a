// Replaces the maker's missing Teltetec.Core.Infrastructure.Api.IApiRequestFactory and ApiRequestFactory.
namespace Teltetec.Core.Infrastructure.Api
{
    /// <summary>
    /// Makes request objects for <see cref="Api"/>.
    /// </summary>
    public interface IApiRequestFactory
    {
        /// <summary>Makes a new, empty request.</summary>
        TRequest Create<TRequest>() where TRequest : new();
    }

    /// <summary>
    /// Makes requests with their parameterless constructors.
    /// </summary>
    public class ApiRequestFactory : IApiRequestFactory
    {
        /// <inheritdoc />
        public TRequest Create<TRequest>() where TRequest : new() => new TRequest();
    }
}
