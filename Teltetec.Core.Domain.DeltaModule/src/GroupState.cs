/*
 * Group roles and transitions a device reports, each an explicit single-byte code; zero is
 * Unknown.
 */
namespace Teltetec.Core.Domain.DeltaModule.Model
{
    public enum GroupState
	{
		Unknown = 0x0,
		Master = 0x4D,
		Slave = 0x53,
		Free = 0x46,
		Grouped = 0x47,
		Creating = 0x43,
		Active = 0x41,
		CreatingGrouped = 0x4F,
		CreatingSlave = 0x42,
		CreatingMaster = 0x51,
		Negotiation = 0x4E,
	}
}
