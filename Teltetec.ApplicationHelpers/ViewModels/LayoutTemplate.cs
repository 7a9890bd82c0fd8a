// Replaces the maker's missing Teltetec.ApplicationHelpers.ViewModels LayoutTemplate and LayoutPosition (written
// from the genre selection screen in Raldalia.Application/Raldalia.Droid, which lays genre bubbles out in a repeating template).
using System.Collections.Generic;
using System.Linq;

namespace Teltetec.ApplicationHelpers.ViewModels
{
    /// <summary>Where one bubble of the template goes, in pixels from the template's top left.</summary>
    public class LayoutPosition
    {
        /// <summary>True for a large bubble (a popular genre), false for a small one.</summary>
        public bool IsLarge { get; set; }

        /// <summary>Distance from the template's left edge.</summary>
        public float Left { get; set; }

        /// <summary>Distance from the container's top edge.</summary>
        public float Top { get; set; }
    }

    /// <summary>
    /// The repeating arrangement of large and small genre bubbles in a horizontally scrolling
    /// container. Sizes and positions scale with the container height; each repeat of the
    /// template is placed <see cref="GetNextTemplateOffset"/> further right.
    /// </summary>
    public class LayoutTemplate
    {
        // One template, in units of the layout height: (large?, left, top).
        private static readonly (bool IsLarge, float Left, float Top)[] Template =
        {
            (true, 0.00f, 0.02f),
            (false, 0.50f, 0.05f),
            (false, 0.10f, 0.52f),
            (true, 0.45f, 0.40f),
            (false, 0.95f, 0.10f),
            (false, 0.95f, 0.55f)
        };

        private const float LargeSize = 0.46f;
        private const float SmallSize = 0.30f;
        private const float TemplateWidth = 1.30f;
        private const int DefaultLayoutHeight = 600;

        private readonly object _lock = new object();
        private int _layoutHeight = DefaultLayoutHeight;

        /// <summary>The shared template.</summary>
        public static LayoutTemplate Instance { get; } = new LayoutTemplate();

        /// <summary>Scales the template to the container height in pixels (ignored when not positive, e.g. before measuring).</summary>
        public void SetLayoutHeight(int heightPx)
        {
            if (heightPx > 0)
            {
                lock (_lock)
                {
                    _layoutHeight = heightPx;
                }
            }
        }

        /// <summary>The bubbles of one template, scaled to the layout height.</summary>
        public List<LayoutPosition> GetTemplateForLayout()
        {
            var height = Height;
            return Template.Select(t => new LayoutPosition { IsLarge = t.IsLarge, Left = t.Left * height, Top = t.Top * height }).ToList();
        }

        /// <summary>How far right each repeat of the template is moved, in pixels.</summary>
        public float GetNextTemplateOffset() => TemplateWidth * Height;

        /// <summary>Diameter of a large bubble, in pixels.</summary>
        public float GetLargeSize() => LargeSize * Height;

        /// <summary>Diameter of a small bubble, in pixels.</summary>
        public float GetSmallSize() => SmallSize * Height;

        private float Height
        {
            get
            {
                lock (_lock)
                {
                    return _layoutHeight;
                }
            }
        }
    }
}
