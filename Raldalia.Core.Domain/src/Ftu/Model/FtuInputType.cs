/*
 * Bit-flag input kinds for FTU requests that combine, so Text | Secure is 5.
 */
using System;

namespace Raldalia.Core.Domain.Ftu.Model
{
	[Flags]
	public enum FtuInputType
	{
		None = 0,
		Text = 1,
		EmailAddress = 2,
		Secure = 4,
		Cancellable = 8,
	}
}
