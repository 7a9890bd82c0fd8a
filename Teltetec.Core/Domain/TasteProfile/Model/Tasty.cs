// Replaces the maker's missing Teltetec.Core.Domain.TasteProfile.Model.ITasty/Tasty and
// ILocalChangeTracker/LocalChangeTracker (registered in Raldalia.Application DependencyRegister; callers in Raldalia.Application details,
// player, favourites and profile screens, Raldalia.Application App and Raldalia.Core.Domain FtuProfileSetupStage).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Teltetec.Core.Domain.TasteProfile.Api;
using Teltetec.Core.Infrastructure.Api;
using Teltetec.Core.Infrastructure.Caching;
using Teltetec.Core.Infrastructure.CoreTypes;
using Teltetec.Core.Infrastructure.Logging;

namespace Teltetec.Core.Domain.TasteProfile.Model
{
    /// <summary>
    /// The signed-in user's taste profile: read (cached, refreshed from the cloud) and changed by
    /// liking, unliking and disliking content. Changes show in the profile at once.
    /// </summary>
    public interface ITasty
    {
        /// <summary>
        /// The profile: the cached copy (refreshed in the background when old), or, with
        /// <paramref name="force"/> or no copy, the cloud's. Never null.
        /// </summary>
        Task<UserTasteProfile> Get(bool force = false);

        /// <summary>Likes a playlist or album.</summary>
        Task Add(Playlist playlist);

        /// <summary>Likes an artist.</summary>
        Task Add(Artist artist);

        /// <summary>Likes a radio station.</summary>
        Task Add(RadioStationGroup radioStation);

        /// <summary>Likes any service content (a track, or an artist or album given as service content).</summary>
        Task Add(ServiceContent content);

        /// <summary>Unlikes a playlist or album.</summary>
        Task Delete(Playlist playlist);

        /// <summary>Unlikes an artist.</summary>
        Task Delete(Artist artist);

        /// <summary>Unlikes a radio station.</summary>
        Task Delete(RadioStationGroup radioStation);

        /// <summary>Unlikes (or un-dislikes) service content.</summary>
        Task Delete(ServiceContent content);

        /// <summary>Dislikes a track.</summary>
        Task AddDislike(Track track);

        /// <summary>Whether the user likes or dislikes a track.</summary>
        Task<TrackProfileStatus> GetTrackStatus(Track track);
    }

    /// <summary>
    /// <see cref="ITasty"/> over the cloud's taste-profile requests, keeping the profile in the cache
    /// (so any instance sees the same) and applying changes still on their way to the cloud through
    /// <see cref="ILocalChangeTracker"/>.
    /// </summary>
    public class Tasty : ITasty
    {
        private static readonly TimeSpan RefreshAfter = TimeSpan.FromMinutes(10);

        private readonly IApi _api;
        private readonly ILocalChangeTracker _changes;
        private readonly TasteProfileRepository _repository;

        /// <summary>Creates the taste profile access.</summary>
        public Tasty(IApi api, ICacheManager cacheManager, ILocalChangeTracker changes)
        {
            _api = api;
            _changes = changes;
            _repository = new TasteProfileRepository(cacheManager);
        }

        /// <inheritdoc />
        public async Task<UserTasteProfile> Get(bool force = false)
        {
            if (!force)
            {
                var cached = await _repository.Load();
                if (cached != null)
                {
                    if (!(DateTimeOffset.UtcNow - cached.RetrievedAt < RefreshAfter))
                    {
                        RefreshInBackground();
                    }

                    return _changes.ApplyPending(cached);
                }
            }

            return await Fetch(force) ?? _changes.ApplyPending(await _repository.Load() ?? new UserTasteProfile());
        }

        /// <inheritdoc />
        public Task Add(Playlist playlist) => Change(LocalChangeKind.Like, playlist);

        /// <inheritdoc />
        public Task Add(Artist artist) => Change(LocalChangeKind.Like, artist);

        /// <inheritdoc />
        public Task Add(RadioStationGroup radioStation) => Change(LocalChangeKind.Like, radioStation);

        /// <inheritdoc />
        public Task Add(ServiceContent content) => Change(LocalChangeKind.Like, content);

        /// <inheritdoc />
        public Task Delete(Playlist playlist) => Change(LocalChangeKind.Unlike, playlist);

        /// <inheritdoc />
        public Task Delete(Artist artist) => Change(LocalChangeKind.Unlike, artist);

        /// <inheritdoc />
        public Task Delete(RadioStationGroup radioStation) => Change(LocalChangeKind.Unlike, radioStation);

        /// <inheritdoc />
        public Task Delete(ServiceContent content) => Change(LocalChangeKind.Unlike, content);

        /// <inheritdoc />
        public Task AddDislike(Track track) => Change(LocalChangeKind.Dislike, track);

        /// <inheritdoc />
        public async Task<TrackProfileStatus> GetTrackStatus(Track track)
        {
            var profile = await Get();
            return UserTasteProfile.Holds(profile.LikedTracks, track) ? TrackProfileStatus.Like
                : UserTasteProfile.Holds(profile.DislikedTracks, track) ? TrackProfileStatus.Dislike
                : TrackProfileStatus.None;
        }

        private async Task<UserTasteProfile> Fetch(bool force)
        {
            UserTasteProfile profile;
            try
            {
                profile = await _api.MakeRequest<GetTasteProfileApiRequest, UserTasteProfile>(r => r.ForceUpdate = force);
            }
            catch (AuthenticationFailureException)
            {
                // Nobody is signed in: there is no profile to read.
                return null;
            }

            if (profile == null) return null;

            profile.RetrievedAt = DateTimeOffset.UtcNow;
            await _repository.Save(profile);
            return _changes.ApplyPending(profile);
        }

        private async void RefreshInBackground()
        {
            try
            {
                await Fetch(false);
            }
            catch (Exception ex)
            {
                Logger.Warning($"Taste profile refresh failed: {ex.Message}");
            }
        }

        /// <summary>
        /// Shows the change in the cached profile, sends it, and takes it back if the cloud refuses it.
        /// </summary>
        private async Task Change(LocalChangeKind kind, Content content)
        {
            if (content == null) return;

            var change = _changes.Record(kind, content);
            try
            {
                await UpdateCached(change.Apply);
                if (!await Send(kind, content))
                {
                    Logger.Warning($"Taste profile change {kind} of {content} was not accepted");
                    _changes.Complete(change);
                    if (await Fetch(false) == null)
                    {
                        // The cloud could not be asked either: drop the copy so the next read asks again.
                        await _repository.Delete();
                    }
                }
            }
            finally
            {
                _changes.Complete(change);
            }
        }

        private async Task UpdateCached(Action<UserTasteProfile> update)
        {
            var profile = await _repository.Load();
            if (profile == null) return;
            update(profile);
            await _repository.Save(profile);
        }

        private Task<bool> Send(LocalChangeKind kind, Content content)
        {
            var service = content as ServiceContent;
            var isArtist = content is Artist || service?.Type == "artist";
            switch (kind)
            {
                case LocalChangeKind.Like:
                    return _api.MakeRequest<AddTasteProfileItemsApiRequest, bool>(r =>
                    {
                        if (isArtist)
                            r.LikedArtists = new List<TasteProfileItem> { ProfileCategoryItem.FromArtist(content as Artist ?? new Artist { Id = content.Id, Name = content.Name, ImageUrl = content.ImageUrl }) };
                        else
                            r.LikedServiceContent = new List<TasteProfileItem> { ProfileCategoryItem.FromServiceContent(service) };
                    });
                case LocalChangeKind.Dislike:
                    return _api.MakeRequest<AddTasteProfileItemsApiRequest, bool>(r =>
                        r.DislikedServiceContent = new List<TasteProfileItem> { ProfileCategoryItem.FromServiceContent(service) });
                default:
                    return isArtist
                        ? _api.MakeRequest<DeleteTasteProfileItemApiRequest, bool>(r => r.Item = new ProfileCategoryItem { Id = content.Id, Type = "artist" })
                        : _api.MakeRequest<DeleteTasteProfileServiceContentApiRequest, bool>(r => r.Item = service);
            }
        }

        /// <summary>The cached profile, under "tasteProfile" (dropped with the cache on sign-in and sign-out).</summary>
        private class TasteProfileRepository : RepositoryBase<UserTasteProfile>
        {
            public TasteProfileRepository(ICacheManager cacheManager) : base("tasteProfile", cacheManager)
            {
            }
        }
    }

    /// <summary>Kinds of change to the taste profile.</summary>
    public enum LocalChangeKind
    {
        /// <summary>The content was liked.</summary>
        Like,
        /// <summary>The content was unliked (or un-disliked).</summary>
        Unlike,
        /// <summary>The track was disliked.</summary>
        Dislike
    }

    /// <summary>
    /// A change made on this device.
    /// </summary>
    public class LocalChange
    {
        /// <summary>Kind of change.</summary>
        public LocalChangeKind Kind { get; set; }

        /// <summary>The content changed.</summary>
        public Content Content { get; set; }

        /// <summary>When the change was made.</summary>
        public DateTimeOffset MadeAt { get; set; }

        /// <summary>Applies the change to a profile.</summary>
        public void Apply(UserTasteProfile profile) => profile.Apply(this);
    }

    /// <summary>
    /// Remembers taste-profile changes made on this device until the cloud has them, so a profile
    /// fetched meanwhile still shows them.
    /// </summary>
    public interface ILocalChangeTracker
    {
        /// <summary>Records a change about to be sent.</summary>
        LocalChange Record(LocalChangeKind kind, Content content);

        /// <summary>Forgets a change once the cloud answered.</summary>
        void Complete(LocalChange change);

        /// <summary>The changes not yet answered, oldest first.</summary>
        IReadOnlyList<LocalChange> Pending { get; }

        /// <summary>Applies the pending changes to <paramref name="profile"/> and returns it.</summary>
        UserTasteProfile ApplyPending(UserTasteProfile profile);
    }

    /// <summary>
    /// <see cref="ILocalChangeTracker"/> in memory; one instance is shared (lazy singleton).
    /// </summary>
    public class LocalChangeTracker : ILocalChangeTracker
    {
        private readonly List<LocalChange> _pending = new List<LocalChange>();

        /// <inheritdoc />
        public LocalChange Record(LocalChangeKind kind, Content content)
        {
            var change = new LocalChange { Kind = kind, Content = content, MadeAt = DateTimeOffset.UtcNow };
            lock (_pending)
            {
                _pending.Add(change);
            }

            return change;
        }

        /// <inheritdoc />
        public void Complete(LocalChange change)
        {
            lock (_pending)
            {
                _pending.Remove(change);
            }
        }

        /// <inheritdoc />
        public IReadOnlyList<LocalChange> Pending
        {
            get
            {
                lock (_pending)
                {
                    return _pending.ToList();
                }
            }
        }

        /// <inheritdoc />
        public UserTasteProfile ApplyPending(UserTasteProfile profile)
        {
            foreach (var change in Pending)
            {
                change.Apply(profile);
            }

            return profile;
        }
    }
}
