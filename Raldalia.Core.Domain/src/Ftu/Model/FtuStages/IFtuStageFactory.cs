/*
 * Creates an instance of T, with an optional setupAction that defaults to null.
 */
using System;

namespace Raldalia.Core.Domain.Ftu.Model.FtuStages
{
	public interface IFtuStageFactory
	{
		T Create<T>(Action<T> setupAction = null);
	}
}
