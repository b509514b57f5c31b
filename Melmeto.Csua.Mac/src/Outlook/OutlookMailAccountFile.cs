/*
 * Loads an Outlook account data file, edits its default new and reply signature settings, and
 * writes it back. The constructor keeps the raw header and reads the property records. It also
 * pulls the file version and the per-property version table out of the property map. The setters
 * change properties and bump versions in memory only. Save puts back the version plus one and the
 * rebuilt table, then rewrites the whole file, so nothing reaches disk before Save.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json;
using static System.Text.Encoding;

namespace Melmeto.Csua.Mac.Outlook {
    internal sealed class OutlookMailAccountFile {
        private readonly string _absolutePath;
        private readonly byte[] _header;
        private readonly Dictionary<Tag, byte[]> _properties;
        private readonly ITime _time;
        private readonly long _version;
        private readonly Dictionary<Tag, byte[]> _versions;

        public OutlookMailAccountFile(string absolutePath, ITime time) {
            _absolutePath = absolutePath;
            _time = time;

            using var stream = File.OpenRead(absolutePath);
            _header = new byte[FileUtils.HeaderLength];
            stream.ReadExactly(_header);
            _properties = FileUtils.ReadProperties(stream);
            _versions = new Dictionary<Tag, byte[]>();

            // Taken out of the map so Save can write fresh values; when absent, the version stays
            // 0 and Save writes 1.
            if (_properties.Remove(Tag.Version, out var version)) {
                _version = BitConverter.ToInt64(version);
            }

            if (_properties.Remove(Tag.VersionTable, out var versionTable)) {
                using var reader = new BinaryReader(new MemoryStream(versionTable));

                // The table is a run of 8-byte entries, a 4-byte tag and then 4 bytes of version;
                // if a tag repeats, its last entry wins.
                while (reader.BaseStream.Position < reader.BaseStream.Length) {
                    _versions[(Tag)reader.ReadInt32()] = reader.ReadBytes(sizeof(int));
                }
            }
        }

        public int? DefaultNew {
            set => SetIntProperty(Tag.DefaultNew, value);
        }

        public int? DefaultReply {
            set => SetIntProperty(Tag.DefaultReply, value);
        }

        public void Save() {
            // Works on a copy and never changes _version, so calling Save twice writes the same
            // version both times; table entries are sorted by numeric tag value.
            var properties = new Dictionary<Tag, byte[]>(_properties) {
                [Tag.Version] = BitConverter.GetBytes(_version + 1),
                [Tag.VersionTable] = _versions.OrderBy(entry => entry.Key)
                    .SelectMany(entry => BitConverter.GetBytes((int)entry.Key).Concat(entry.Value)).ToArray(),
            };

            using var stream = File.Create(_absolutePath);
            stream.Write(_header);
            FileUtils.WriteProperties(stream, properties);
        }

        /// <summary>
        /// A number sets the property, null removes it; either way the property's version goes up
        /// and the modified time becomes now.
        /// </summary>
        private void SetIntProperty(Tag tag, int? value) {
            if (value is int number) {
                _properties[tag] = BitConverter.GetBytes(number);
            }
            else {
                _properties.Remove(tag);
            }

            // A tag with no entry starts at 0, so its first change writes version 1; a stored 3
            // becomes 4.
            var version = _versions.TryGetValue(tag, out var current) ? BitConverter.ToInt32(current) : 0;
            _versions[tag] = BitConverter.GetBytes(version + 1);
            // Stored as seconds since the Mac epoch in an 8-byte double.
            _properties[Tag.ModifiedTime] = BitConverter.GetBytes((_time.UtcNow - Time.MacEpoch).TotalSeconds);
        }
    }
}
