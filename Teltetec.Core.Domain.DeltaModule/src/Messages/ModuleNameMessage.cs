namespace Teltetec.Core.Domain.DeltaModule.Model.Messages
{
    public class ModuleNameMessage : AudioDeviceMessageBase
    {
        /// <summary>
        /// ModelId is always recorded; the display name is only set for non-RALDALIA devices.
        /// </summary>
        public ModuleNameMessage(object sender, AudioDevice device, string moduleCode) : base(sender, device)
        {
            DeviceModel.ModelId = moduleCode;
            // RALDALIA devices leave DisplayName unset.
            if(device.Vendor == "RALDALIA")
                return;
            switch (moduleCode)
            {
                case "200":
                    DeviceModel.DisplayName = "EVRANIA_ZIPP3_MINI";
                    break;
                case "300":
                    DeviceModel.DisplayName = "EVRANIA_ZIPP3";
                    break;
                // Codes other than "200" and "300" get "UNKNOWN".
                default:
                    DeviceModel.DisplayName = "UNKNOWN";
                    break;
            }
        }

        public AudioDeviceModel DeviceModel { get; private set; } = new AudioDeviceModel();
    }
}
