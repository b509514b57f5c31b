using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Melmeto.Csua.Mac.Outlook
{
	/// <summary>
	/// Writes profile properties in the record layout the Outlook database files expect.
	/// </summary>
	internal static class FileUtils
	{
		/// <summary>
		/// Eight u32 values beginning 0x00000DD0, the four-letter type code and four more bytes.
		/// </summary>
		public const int HeaderLength = 40;

		/// <summary>
		/// A block id: 15 00 00 00, then the attachment's UUID.
		/// </summary>
		public static byte[] ToBlockId(Guid blockId)
			=> new byte[] { 0x15, 0, 0, 0 }.Concat(blockId.ToByteArray(bigEndian: true)).ToArray();

		public static Guid FromBlockId(byte[] blockId) => new Guid(blockId.AsSpan(4, 16), bigEndian: true);

		public static void WriteHeader(Stream stream, int typeCode, int extra)
		{
			stream.Write(0x00000DD0u);

			for (var index = 1; index < 8; index++)
			{
				stream.Write(0u);
			}

			stream.Write(typeCode);
			stream.Write(extra);
		}

		/// <summary>
		/// Reads the records that WriteProperties writes, to the end of the stream; a record whose
		/// marker or checksum is wrong makes the data invalid.
		/// </summary>
		public static Dictionary<Tag, byte[]> ReadProperties(Stream stream)
		{
			var properties = new Dictionary<Tag, byte[]>();
			var reader = new BinaryReader(stream);

			while (stream.Position < stream.Length)
			{
				var marker = reader.ReadBytes(FileSignatures.Property.Length);
				var length = reader.ReadInt32();
				var crc = reader.ReadBytes(sizeof(uint));
				var tag = (Tag)reader.ReadInt32();
				var value = reader.ReadBytes(length);
				reader.ReadByte();

				if (!marker.SequenceEqual(FileSignatures.Property) || value.Length != length || !crc.SequenceEqual(OutlookCrc.Calculate(value)))
				{
					throw new InvalidDataException($"Bad property record {tag} at {stream.Position}.");
				}

				properties[tag] = value;
			}

			return properties;
		}

		/// <summary>
		/// One block of records, length first, as a nested record (a table row) holds it.
		/// </summary>
		public static byte[] ToNestedRecord(IReadOnlyDictionary<Tag, byte[]> properties)
		{
			using var stream = new MemoryStream();
			WriteProperties(stream, properties);
			return stream.ToArray();
		}

		public static void WriteProperties(Stream stream, IReadOnlyDictionary<Tag, byte[]> properties)
		{
			// Orders by tag, then stably by the tag's low byte, so records group by low byte and
			// stay tag-ordered within each group.
			var orderedProperties = properties.OrderBy(property => property.Key)
				.OrderBy(property => (int)property.Key & 0b11111111);
			foreach (var property in orderedProperties)
			{
				var value = property.Value;
				// Each record is marker, value length, CRC of the value, tag, the value bytes,
				// then one zero byte.
				stream.Write(FileSignatures.Property, offset: 0, FileSignatures.Property.Length);
				stream.Write(BitConverter.GetBytes(value.Length), offset: 0, sizeof(int));
				stream.Write(OutlookCrc.Calculate(value), offset: 0, sizeof(uint));
				stream.Write(BitConverter.GetBytes((int)property.Key), offset: 0, sizeof(int));
				stream.Write(value, offset: 0, value.Length);
				stream.WriteByte(value: 0);
			}
		}
	}
}
