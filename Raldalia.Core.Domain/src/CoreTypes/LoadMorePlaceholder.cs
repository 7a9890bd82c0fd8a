/*
 * Extends ServiceContent with a settable integer Index and adds nothing else.
 */
using Teltetec.Core.Infrastructure.CoreTypes;

namespace Raldalia.Core.Domain.CoreTypes
{
    public class LoadMorePlaceholder : ServiceContent
    {
        public int Index { get; set; }
    }
}
