/*
 * Checks the speaker wire format from both directions without the app running. One test binds a
 * local UDP socket as the speaker and inspects the bytes that AudioDeviceCommandSender puts out.
 * Another checks that command builders emit valid JSON that keeps quotes and backslashes in names.
 * The last two feed hand-built frames through AudioDeviceCommand.Parse and MessageFactory.Create
 * and check the typed message that comes out.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using MvvmCross.Plugins.Messenger;
using Newtonsoft.Json.Linq;
using Teltetec.Core.Domain.DeltaModule.Model;
using Teltetec.Core.Domain.DeltaModule.Model.DeviceCommands;
using Teltetec.Core.Domain.DeltaModule.Model.DeviceCommands.Raldalia;
using Teltetec.Core.Domain.DeltaModule.Model.Messages;
using Teltetec.Core.Domain.DeltaModule.Model.Messaging;
using Xunit;

namespace Raldalia.Tests
{
    /// <summary>
    /// The wire rules the speaker jobs rest on: how a command is framed, and how a speaker's frame is read.
    /// </summary>
    public class SpeakerProtocolTests
    {
        [Fact]
        public async Task RaldaliaSettingGoesOutAsSubCommandAndOneValueByte()
        {
            // The socket is bound before SendCommand, so the datagram already has a receiver when
            // it leaves.
            using var speakerSocket = new UdpClient(new IPEndPoint(IPAddress.Parse("127.0.0.20"), 7777));
            var sender = new AudioDeviceCommandSender(new AudioDeviceRepository(), new UdpClientProvider(), new MvxMessengerHub());
            try
            {
                sender.SendCommand("127.0.0.20", 7777, new SetBalanceCommand(17));
                // WaitAsync turns a lost datagram into a TimeoutException after five seconds
                // instead of a hung test.
                var frame = (await speakerSocket.ReceiveAsync().WaitAsync(TimeSpan.FromSeconds(5))).Buffer;

                // AA AA, Set, type 0xFE3, status 0, sequence byte twice, length 3, sub-command 0x864B, value 17.
                Assert.Equal(new byte[] { 0xAA, 0xAA, 0x02, 0x0F, 0xE3, 0x00 }, frame.Take(6));
                // The sequence byte is not fixed, so the test only checks that both copies agree.
                Assert.Equal(frame[6], frame[7]);
                // The length 3 counts the two sub-command bytes plus the one value byte; 17 goes
                // out as 0x11.
                Assert.Equal(new byte[] { 0x00, 0x03, 0x86, 0x4B, 0x11 }, frame.Skip(8));
            }
            finally
            {
                // This sits in finally so the sender is stopped whether the asserts pass or throw.
                sender.StopEngine();
            }
        }

        [Fact]
        public void StationAndPresetNamesWithQuotesAndBackslashesGoOutAsTheirOwnText()
        {
            // JObject.Parse throws on unescaped quotes or backslashes, so a round trip to this
            // exact text shows both were escaped.
            const string name = "Rock \"n\" Roll \\ FM";

            var play = JObject.Parse(PlayChannelDeviceCommand.CreatePlayRadioStationCommand("st-1", name, "channel").MessageData);
            var preset = JObject.Parse(new SetFavouriteDeviceCommand(2, "st-1", name, "channel", "ann", "pa\"ss").MessageData);

            Assert.Equal(name, (string)play["play_title"]);
            Assert.Equal(name, (string)preset["channel_name"]);
            Assert.Equal("pa\"ss", (string)preset["password"]);
        }

        [Theory]
        [InlineData(0xE3, 0x3A, 6)] // the reply to GetTreble
        [InlineData(0xE1, 0x3C, 9)] // the pushed TrebleChange
        public void SpeakersTrebleFrameIsReadAsTheTrebleOfThatSpeaker(byte type, byte subCommand, int treble)
        {
            var device = new AudioDevice("Kitchen_0903123", "2C:4D:79:00:00:01", "127.0.0.2", 7777);
            // The frame has the same layout as an outgoing one, with only the type byte and the
            // last sub-command byte taken from the case; the treble value is the single trailing
            // byte.
            var frame = new byte[] { 0xAA, 0xAA, 0x01, 0x0F, type, 0x01, 0x42, 0x42, 0x00, 0x03, 0x86, subCommand, (byte)treble };

            var message = new MessageFactory().Create(AudioDeviceCommand.Parse(frame), device);

            var trebleMessage = Assert.IsType<TrebleMessage>(message);
            // Same, not Equal: the message must carry the very device instance that was passed in.
            Assert.Same(device, trebleMessage.Device);
            Assert.Equal(treble, trebleMessage.Treble);
        }

        [Theory]
        [InlineData("Grouped,LINK Den_0907104-1003_5", GroupState.Grouped, "LINK Den_0907104-1003_5")]
        [InlineData("Free", GroupState.Free, "")]
        public void GroupStatusPushGivesTheStateAndZone(string text, GroupState state, string zone)
        {
            var device = new AudioDevice("Den_0907104", "2C:4D:79:00:00:02", "127.0.0.5", 7777);
            var payload = System.Text.Encoding.UTF8.GetBytes(text);
            // The payload length fits in the one low length byte, so the text must stay under 256
            // bytes; "Free" gives length 4.
            var frame = new byte[] { 0xAA, 0xAA, 0x01, 0x00, 0x67, 0x01, 0x42, 0x42, 0x00, (byte)payload.Length }.Concat(payload).ToArray();

            var message = Assert.IsType<GroupStatusMessage>(new MessageFactory().Create(AudioDeviceCommand.Parse(frame), device));

            Assert.Equal(state, message.GroupState);
            // For "Free" the zone may come back null, so null is compared as "".
            Assert.Equal(zone, message.ZoneID ?? "");
        }
    }
}
