using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;

namespace Melmeto.Csua.Mac.Outlook
{
	/// <summary>
	/// Writes profile properties in the record layout the Outlook database files expect.
	/// </summary>
	internal static class FileUtils
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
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
