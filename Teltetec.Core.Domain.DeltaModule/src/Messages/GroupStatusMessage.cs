/*
 * Splits a device's group-status text into a status and an optional zone ID. It also copies the
 * device's group state and zone as they stood when the message was built.
 */
using System;
namespace Teltetec.Core.Domain.DeltaModule.Model.Messages
{
    public class GroupStatusMessage : AudioDeviceMessageBase
    {
        public GroupStatusMessage(object sender, AudioDevice device, string groupStatus) : base(sender, device)
        {
            // For "Free,5", Status is "Free" and ZoneID is "5". Without a comma ZoneID stays null,
            // and null input throws.
            if(groupStatus.Contains(","))
            {
                var split = groupStatus.Split(',');
                Status = split[0];
                ZoneID = split[1];
            }
            else
            {
                Status = groupStatus;
            }

            GroupStateFrom = device.GroupState;
            ZoneIDFrom = device.Zone;
        }

        public string Status { get; private set; }

        public string ZoneID { get; private set; }

        public GroupState? GroupStateFrom { get; private set; }

        public string ZoneIDFrom { get; private set; }

        public GroupState? GroupState
        {
            get 
            {
                var groupState = Model.GroupState.Free;
                // The parse is case-insensitive and also accepts numeric text; null or unknown
                // text yields null.
                if (Enum.TryParse(Status, true, out groupState))
                    return groupState;
                else
                    return null;
                   
            }
        }
    }
}
