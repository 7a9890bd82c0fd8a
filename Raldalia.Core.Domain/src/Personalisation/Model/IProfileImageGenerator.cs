/*
 * Turns AffinityGenre lists into UserTasteGenreAffinity results in small or full size, and exposes
 * LastImageHeight.
 */
using System.Collections.Generic;
using Teltetec.Core.Infrastructure.CoreTypes;

namespace Raldalia.Core.Domain.Personalisation.Model
{
	public interface IProfileImageGenerator
	{
		double LastImageHeight { get; }

		List<UserTasteGenreAffinity> GenerateImage(List<AffinityGenre> genres, bool isSmall);
	}
}
