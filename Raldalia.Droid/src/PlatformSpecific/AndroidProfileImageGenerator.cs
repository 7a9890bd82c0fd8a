/*
 * Lays out genre affinity circles for a taste profile image, scaled to the screen width. Each
 * circle's size grows with its genre's liked-artist count. Circles after the first alternate sides
 * and overlap the one before. LastImageHeight is set from the last circle so the caller can size
 * the image.
 */
using System.Collections.Generic;
using Android.Graphics;
using Android.Runtime;
using Android.Views;
using Raldalia.Core.Domain.Personalisation.Model;

namespace Raldalia.Droid.PlatformSpecific
{
    public class AndroidProfileImageGenerator : IProfileImageGenerator
    {
        /// <summary>
        /// Only valid after a call with at least one genre. Empty or null input returns early and
        /// leaves the old value in place.
        /// </summary>
        public double LastImageHeight { get; set; }

        public List<UserTasteGenreAffinity> GenerateImage(List<Teltetec.Core.Infrastructure.CoreTypes.AffinityGenre> genres, bool isSmall)
        {
            var resultList = new List<UserTasteGenreAffinity>();

            if (genres == null || genres.Count == 0)
            {
                return new List<UserTasteGenreAffinity>();
            }

            var windowManager = global::Android.App.Application.Context.GetSystemService(global::Android.Content.Context.WindowService).JavaCast<IWindowManager>();
            var lPoint = new Point();
            windowManager.DefaultDisplay.GetSize(lPoint);

            // The layout uses a 360-unit design width. For example, a 1080 px wide screen gives 3,
            // or 1.5 when isSmall halves the width.
            float dimensionRatio = (isSmall ? lPoint.X / 2f : lPoint.X) / 360f;

            int numberOfArtistsInThisTasteProfile = genres[0].LikedArtists;
            float minimumCircleSize = 40 * dimensionRatio;
            // The step is scaled by the first genre's count. A genre with that many artists gets
            // 103 × ratio on top of the minimum. For example, with ratio 3 and 10 artists the step
            // is 30.9, giving 309 + 120 = 429 px.
            float circleSizeStep = 103 * dimensionRatio / numberOfArtistsInThisTasteProfile;

            // The first circle keeps a 5 px top offset and no horizontal offset.
            var offset = 5d;
            var isFarLeft = false;
            var lastSize = 0;
            var currentXOffset = 0d;

            for (var i = 0; i < genres.Count; i++)
            {
                var genreAffinity = genres[i];
                var size = genreAffinity.LikedArtists * circleSizeStep + minimumCircleSize;

                if (i > 0)
                {
                    // Each later circle moves up by 40% of its own size and sideways by 30%. A
                    // 243.6 px circle gets a Y offset of −97 and an X offset of 73, negated when
                    // left-aligned.
                    offset = -1 * (size * 0.4);
                    currentXOffset = size * 0.3;
                    currentXOffset = isFarLeft ? currentXOffset * -1 : currentXOffset;
                }

                resultList.Add(new UserTasteGenreAffinity
                {
                    XOffset = (int)currentXOffset,
                    YOffset = (int)offset,
                    Size = (int)size,
                    Name = genreAffinity.Name,
                    NumberArtists = genreAffinity.LikedArtists,
                    IsLeftAligned = isFarLeft
                });

                lastSize = (int)size;

                // The first circle is not left-aligned, the second is, and so on.
                isFarLeft = !isFarLeft;
            }

            // The result is the last circle's (negative) offset plus its size plus a 10 px margin.
            LastImageHeight = offset + lastSize + 10;

            return resultList;
        }
    }
}
