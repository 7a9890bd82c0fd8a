namespace Teltetec.Core.Domain.DeltaModule.Model.DeviceCommands.Raldalia
{
	/// <summary>
	/// Values come in runs of Get, Set and Change, each one apart. For example 34304, 34305 and
	/// 34306 are GetAutoPowerState, SetAutoPowerState and AutoPowerStateChange.
	/// </summary>
	public enum AudioDeviceSubCommandType
	{
		GetAutoPowerState = 34304,
		SetAutoPowerState = 34305,
		AutoPowerStateChange = 34306,
		GetBrightness = 34309,
		SetBrightness = 34310,
		BrightnessChange = 34311,
		GetPosition = 34320,		// Getting position status
		SetPosition = 34321,		// Setting position status
		PositionChange = 34322,		// Position change
		GetSource = 34325,		// Getting audio source
		SetSource = 34326,		// Setting audio source
		SourceChange = 34327,		// Audio source change
		GetSourceStatus = 34328,		// Getting audio source status
		SourceStatusChange = 34329,		// Audio source status change
		/// <summary>
		/// Stands alone, with no matching Set or Change member.
		/// </summary>
		GetPackageNumber = 34336,
		GetEQ = 34352,		// Getting EQ settings
		SetEQ = 34353,		// Setting EQ settings
		EQChange = 34354,		// EQ setting change
		GetBass = 34357,		// Getting bass settings
		SetBass = 34358,		// Setting bass settings
		BassChange = 34359,		// Bass setting change
		GetTreble = 34362,		// Getting treble settings
		SetTreble = 34363,		// Setting treble settings
		TrebleChange = 34364,		// Treble setting change
		GetLoudness = 34368,		// Getting loudness status
		SetLoudness = 34369,		// Setting loudness status
		LoudnessChange = 34370,		// Loudness status change
		GetLogoBrightness = 34373,
		SetLogoBrightness = 34374,
		LogoBrightnessChange = 34375,
		GetBalance = 34378,		// Getting balance settings
		SetBalance = 34379,		// Setting balance settings
		/// <summary>
		/// There is no GetBalance-style gap here, so the next value would follow 34380 only if the
		/// device defines it.
		/// </summary>
		BalanceChange = 34380,
	}
}
