/*
 * Phone settings that can block device setup; None is the default value and means no problem.
 */
namespace Teltetec.Core.Domain.DeltaModule.Model
{
    public enum ConfigurationProblem
	{
        None,
        AvoidPoorNetworks,
        AirplaneMode,
	}
}
