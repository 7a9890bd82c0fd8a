/*
 * Holds a device model's ID and its display name.
 */
namespace Teltetec.Core
{
	public class AudioDeviceModel
	{
		public string ModelId { get; set; }
		public string DisplayName { get; set; }

		/// <summary>
		/// Renders "DisplayName (ModelId)", e.g. "Music 1 (0901)".
		/// </summary>
		public override string ToString() => $"{DisplayName} ({ModelId})";
	}
}
