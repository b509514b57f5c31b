/*
 * Computes the reflected CRC-32 with a 256-entry table built once in the static constructor, so
 * Calculate needs one lookup per byte.
 */
namespace Melmeto.Csua.Mac.Outlook
{
	internal static class OutlookCrc
	{
		private static readonly uint[] Table;

		static OutlookCrc()
		{
			Table = new uint[256];

			for (uint index = 0; index < Table.Length; index++)
			{
				var entry = index;

				for (var bit = 0; bit < 8; bit++)
				{
					entry = (entry & 1) != 0 ? 0xEDB88320 ^ (entry >> 1) : entry >> 1;
				}

				Table[index] = entry;
			}
		}

		/// <summary>
		/// The CRC-32 of the value, as four little-endian bytes.
		/// </summary>
		public static byte[] Calculate(byte[] value)
		{
			var crc = 0xFFFFFFFF;

			foreach (var b in value)
			{
				crc = Table[(crc ^ b) & 0xFF] ^ (crc >> 8);
			}

			// The register starts at all ones and is inverted here, so an empty value gives zero.
			return System.BitConverter.GetBytes(~crc);
		}
	}
}
