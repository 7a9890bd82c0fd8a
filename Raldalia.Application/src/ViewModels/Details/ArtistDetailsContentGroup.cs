/*
 * Holds the content group for an artist page, adding a biography, an expanded flag and a Wikipedia
 * link with fixed attribution text. Biography and IsExpanded raise change notifications through
 * SetProperty; WikipediaLink does not.
 */
#region using

using Teltetec.Core.Domain.SearchBrowse.Model;

#endregion

namespace Raldalia.Application.ViewModels.Details
{
	public class ArtistDetailsContentGroup : ContentGroup
	{
		private string _biography;
		private bool _isExpanded;

		public string Biography
		{
			get { return _biography; }
			set { SetProperty(ref _biography, value); }
		}

		public bool IsExpanded
		{
			get { return _isExpanded; }
			set { SetProperty(ref _isExpanded, value); }
		}

		private string _wikipediaLink;

		public string WikipediaLink
		{
			get { return _wikipediaLink; }
			set { _wikipediaLink = value; }
		}

		/// <summary>
		/// Returns HTML, with the license link put into the anchor's href through {0}.
		/// </summary>
		public string WikipediaAttribution
			=> string.Format("Retrieved from Wikipedia, the free encyclopedia." +
			                 "<br/><br/>Text is available under the <a href='{0}'>Creative Commons Attribution-ShareAlike License;</a> additional terms may apply."
				, WikipediaAttributionLink);

		public string WikipediaAttributionLink
			=> "http://en.wikipedia.org/wiki/Wikipedia:Text_of_Creative_Commons_Attribution-ShareAlike_3.0_Unported_License";
	}
}
