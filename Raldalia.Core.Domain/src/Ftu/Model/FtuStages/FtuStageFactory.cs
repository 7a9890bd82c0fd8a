/*
 * Builds a stage through the MvvmCross container, which fills its constructor dependencies, then
 * runs the optional setup action before returning it.
 */
using System;
using MvvmCross.Platform;

namespace Raldalia.Core.Domain.Ftu.Model.FtuStages
{
    public class FtuStageFactory : IFtuStageFactory
    {
        public T Create<T>(Action<T> setupAction = null)
        {
            var instance = Mvx.IocConstruct<T>();
            setupAction?.Invoke(instance);
            return instance;
        }
    }
}
