/*
 * Plain data for one setup step: a heading, its body text, and whether a power icon goes with it.
 */
namespace Teltetec.Core.Domain.DeltaModule.Model.Configuration
{
    public class DeviceSetupInstruction
    {
        public string InstructionHeader { get; set; }
        public string InstructionText { get; set; }
        public bool IsPowerIcon { get; set; }
    }
}
