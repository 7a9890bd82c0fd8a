/*
 * Source codes held as characters. The members use consecutive characters from '0' to 'B', so each
 * underlying int is that character's code; for example, Spotify is '4', which is 52.
 */
namespace Teltetec.Core.Domain.DeltaModule.Model.SettingStates
{
    public enum AudioSource
	{
        None = '0',
		AirPlay = '1',
		DMR = '2',
		DMP = '3',
		Spotify = '4',
		USB = '5',
		SDCARD = '6',
        Melon = '7',
        NULL1 = '8',
        Tune_IN = '9',
        Miracast = ':',
        DDMS_Slave = ';',
        LineIN = '<',
        Apple_Device = '=',
        Direct_URL = '>',
        PresetChannel = '?',
        NULL2 = '@',
        BT = 'A',
        External = 'B',
	}
}
