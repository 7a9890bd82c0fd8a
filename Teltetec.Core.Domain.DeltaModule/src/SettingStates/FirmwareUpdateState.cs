/*
 * Firmware update stages with explicit, gapped values: 0 to 8, 10, 51 to 55, and 75. Casting an
 * unlisted number gives an unnamed value rather than an error.
 */
namespace Teltetec.Core.Domain.DeltaModule.Model.SettingStates
{
	public enum FirmwareUpdateState
	{
		WaitControl = 0,
        UploadingPackage = 1,
        DownloadingList = 2,
        DownloadingUpdate = 3,
        WaitUpgrade = 4,
        Updating = 5,
        Sucess = 6,
        Verifying = 7,
        UpgradeRecovery = 8,
        FactoryReset = 10,
        UploadFail = 51,
        DownloadFail = 52,
        PackageBroken = 53,
        VersionLow = 54,
        DownloadListFail = 55,
        DownloadListSucess = 75,
	}	
}
