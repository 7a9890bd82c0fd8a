using System;
using System.IO;
using System.Threading.Tasks;
using MvvmCross.Platform;
using MvvmCross.Platform.IoC;
using Raldalia.Application;
using Teltetec.Core.Domain.DeltaModule.Api;
using Teltetec.Core.Domain.DeltaModule.Model;
using Teltetec.Core.Infrastructure.Api;
using Teltetec.Core.Infrastructure.Authentication;
using Teltetec.Core.Infrastructure.Strings;
using Xunit;

namespace Raldalia.Tests
{
    /// <summary>
    /// The rules of the maker's Api that every cloud job rests on, through the maker's request classes sent by the
    /// Api as Raldalia.Application's DependencyRegister wires it, to a local HTTP server standing in for the cloud.
    /// </summary>
    [Collection("Mvx")]
    public sealed class InfrastructureTests : IDisposable
    {
        /// <summary>
        /// Each test gets its own instance of this class, so each gets its own LocalCloud, and
        /// Dispose stops it.
        /// </summary>
        private readonly LocalCloud _cloud = new LocalCloud();

        public InfrastructureTests()
        {
            // Gives each test instance a new, empty directory under RALDALIA_DATA_DIR, so nothing
            // the program stores carries over from another test.
            System.Environment.SetEnvironmentVariable("RALDALIA_DATA_DIR", Directory.CreateTempSubdirectory("raldalia-infra").FullName);
            // Mvx.IocProvider is static; the "Mvx" collection keeps these tests from running in
            // parallel while they replace it.
            Mvx.IocProvider = new MvxSimpleIoCContainer();
            Mvx.RegisterSingleton(Phone<IStringLoader>.With(name => "{0}"));
            DependencyRegister.Register();
            Mvx.RegisterSingleton<IApiConstants>(_cloud);
            Mvx.RegisterSingleton<IHttpClientFactory>(_cloud);
            // A constructor cannot await, so Wait blocks until the credentials are stored, before
            // any test makes a request.
            Mvx.Resolve<IUserCredentialsRepository>().SaveCredentialsAsync(new UserCredentials { Id = "u1", AccessToken = "at", RefreshToken = "rt" }).Wait();
        }

        [Fact]
        public async Task AFailedRequestReachesItsCallerAsTheRequestsOwnError()
        {
            var api = Mvx.Resolve<IApi>();
            // Routes answers a path with a body; Statuses answers it with only the given status
            // code.
            _cloud.Routes["/v1/user/devices/owner/mine"] = "{}";
            _cloud.Statuses["/v1/user/devices/owner/theirs"] = 409;
            _cloud.Statuses["/v1/user/devices/owner/broken"] = 500;
            // Set by the error callback and not reset between calls, so it is checked right after
            // each call.
            ApiErrorInfo<OwnDeviceApiRequest.Error> error = null;

            Assert.True(await api.MakeRequest<OwnDeviceApiRequest, bool, ApiErrorInfo<OwnDeviceApiRequest.Error>>(r => r.DeviceId = "mine", e => error = e));
            Assert.Null(error);
            Assert.False(await api.MakeRequest<OwnDeviceApiRequest, bool, ApiErrorInfo<OwnDeviceApiRequest.Error>>(r => r.DeviceId = "theirs", e => error = e));
            // A 409 from the cloud surfaces as DeviceAlreadyOwned, and the call returns false.
            Assert.Equal(OwnDeviceApiRequest.Error.DeviceAlreadyOwned, error.Error);
            Assert.False(await api.MakeRequest<OwnDeviceApiRequest, bool, ApiErrorInfo<OwnDeviceApiRequest.Error>>(r => r.DeviceId = "broken", e => error = e));
            // A status with no specific meaning, here 500, falls back to Unknown.
            Assert.Equal(OwnDeviceApiRequest.Error.Unknown, error.Error);
        }

        [Fact]
        public async Task ACachableRequestIsAnsweredFromTheCacheWhenTheCloudIsAway()
        {
            var api = Mvx.Resolve<IApi>();
            _cloud.Routes["/v1/ipmap/"] = "{\"ip\":\"127.0.0.1\",\"country\":\"GB\"}";
            Assert.Equal("GB", (await api.MakeRequest<IpMapApiRequest, IpLookupInfo>()).Country);

            // With the server stopped, the second call can only be answered from what the first
            // call left behind.
            _cloud.Dispose();

            Assert.Equal("GB", (await api.MakeRequest<IpMapApiRequest, IpLookupInfo>()).Country);
            // Only the first call reached the server, so the second answer came from the cache.
            Assert.Single(_cloud.Requests);
        }

        public void Dispose()
        {
            _cloud.Dispose();
        }
    }
}
