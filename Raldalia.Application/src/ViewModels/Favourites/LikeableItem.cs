/*
 * Models one row in a favourites list. IsLiked raises change notifications; the other properties
 * are plain and do not. Each static factory sets the matching category, title and liked flag, and
 * keeps the source object in Item so callers can get it back. Subtitles differ by kind: playlists
 * and albums get converter output, tracks get "artist - album", and genres, artists and radio
 * stations get none.
 */
using System;
using Teltetec.Core.Infrastructure.CoreTypes;
using MvvmCross.Core.ViewModels;
using Raldalia.Application.Converters;
using System.Globalization;
using AffinityGenre = Teltetec.Core.Infrastructure.CoreTypes.AffinityGenre;

namespace Raldalia.Application.ViewModels.Favourites
{
	public class LikeableItem : MvxNotifyPropertyChanged
    {
		/// <summary>
		/// Only this property notifies, so a bound view updates when the liked state changes after
		/// creation.
		/// </summary>
		private bool _isLiked;
		public bool IsLiked
		{
			get { return _isLiked; }
			set { SetProperty(ref _isLiked, value); }
		}

		public Category.CategoryType Category { get; set; }
		public string Title { get; set; }
		public string SubTitle { get; set; }
		public Thumbnails ImageUrl { get; set; }
		public object Item { get; set; }

		/// <summary>
		/// Genres carry no image and no subtitle.
		/// </summary>
		public static LikeableItem FromGenre(AffinityGenre genre, bool isLiked = false)
		{
			return new LikeableItem()
			{
				Category = Favourites.Category.CategoryType.Genres,
				Title = genre.Name,
				IsLiked = isLiked,
				Item = genre
			};
		}

		public static LikeableItem FromArtist(Artist artist, bool isLiked = false)
		{
			return new LikeableItem()
			{
				Category = Favourites.Category.CategoryType.Artists,
				Title = artist.Name,
				ImageUrl = artist.ImageUrl,
				IsLiked = isLiked,
				Item = artist
			};
		}

		/// <summary>
		/// isLiked has no default here. The lookup turns the playlist's Service id into a name,
		/// which is passed to the converter as its parameter.
		/// </summary>
		public static LikeableItem FromPlaylist(ServiceContent playlist, bool isLiked, Func<string, string> getServiceNameFromId)
		{
			return new LikeableItem()
			{
				Category = Favourites.Category.CategoryType.Playlists,
				Title = playlist.Name,
				ImageUrl = playlist.ImageUrl,
				IsLiked = isLiked,
				Item = playlist,
				SubTitle = (string)(new FavouritePlaylistsSubtitleConverter().Convert(playlist, typeof(string), getServiceNameFromId(playlist.Service), CultureInfo.InvariantCulture))
			};
		}

		public static LikeableItem FromAlbum(ServiceContent album, bool isLiked = false)
		{
			return new LikeableItem()
			{
				Category = Favourites.Category.CategoryType.Albums,
				Title = album.Name,
				SubTitle = (string)(new FavouriteAlbumsSubtitleConverter().Convert(album, typeof(string), null, CultureInfo.InvariantCulture)),
				ImageUrl = album.ImageUrl,
				IsLiked = isLiked,
				Item = album
			};
		}

		/// <summary>
		/// Null names become empty text, so a track without an album gives "ArtistName - ".
		/// </summary>
		public static LikeableItem FromTrack(Track track, bool isLiked = false)
		{
			return new LikeableItem()
			{
				Category = Favourites.Category.CategoryType.Tracks,
				Title = track.Name,
				ImageUrl = track.ImageUrl,
				IsLiked = isLiked,
				Item = track,
				SubTitle = $"{track.ArtistName} - {track.AlbumName}"
			};
		}

		public static LikeableItem FromRadioStation(ServiceContent radio, bool isLiked = false)
		{
			return new LikeableItem()
			{
				Category = Favourites.Category.CategoryType.RadioStations,
				Title = radio.Name,
				ImageUrl = radio.ImageUrl,
				IsLiked = isLiked,
				Item = radio
			};
		}
	}
}
