// Stand-in, on Linux, for the macOS Foundation bindings that the app calls. Property lists and
// keyed archives hand on to the plist-cil package.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using PList = Claunia.PropertyList;

namespace Foundation
{
    /// <summary>
    /// Names the Objective-C class that a managed type stands for.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class RegisterAttribute : Attribute
    {
        public RegisterAttribute(string name) => Name = name;

        public string Name { get; }
    }

    /// <summary>
    /// Names the Objective-C selector that a member answers.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method | AttributeTargets.Constructor | AttributeTargets.Property)]
    public sealed class ExportAttribute : Attribute
    {
        /// <summary>
        /// The selector is dropped, unlike the platform's ExportAttribute, which keeps it for
        /// registering the member.
        /// </summary>
        public ExportAttribute(string selector)
        {
        }
    }

    public class NSObject : IDisposable
    {
        /// <summary>
        /// Disposing releases nothing here. On the platform, disposing an NSObject releases its
        /// native handle.
        /// </summary>
        public virtual void Dispose()
        {
        }
    }

    public sealed class NSString : NSObject
    {
        private readonly string _value;

        public NSString(string value) => _value = value;

        public override string ToString() => _value;
    }

    public sealed class NSNumber : NSObject
    {
        private readonly PList.NSNumber _value;

        internal NSNumber(PList.NSNumber value) => _value = value;

        public override string ToString() => _value.ToString();
    }

    public sealed class NSData : NSObject
    {
        private readonly byte[] _bytes;

        private NSData(byte[] bytes) => _bytes = bytes;

        public static NSData FromArray(byte[] bytes) => new((byte[])bytes.Clone());

        public byte[] ToArray() => (byte[])_bytes.Clone();
    }

    public sealed class NSArray : NSObject
    {
        private readonly NSObject[] _items;

        public NSArray(params NSObject[] items) => _items = items;

        /// <summary>
        /// The items' text, comma separated.
        /// </summary>
        public override string ToString() => string.Join(",", _items.Select(item => item?.ToString()));
    }

    /// <summary>
    /// A dictionary read from a property list file.
    /// </summary>
    public sealed class NSDictionary : NSObject
    {
        private readonly PList.NSDictionary _dictionary;

        private NSDictionary(PList.NSDictionary dictionary) => _dictionary = dictionary;

        /// <summary>
        /// Null when the file is missing or holds no dictionary.
        /// </summary>
        public static NSDictionary FromFile(string path)
            => File.Exists(path) && PList.PropertyListParser.Parse(new FileInfo(path)) is PList.NSDictionary dictionary
                ? new NSDictionary(dictionary)
                : null;

        public NSObject this[string key]
            => _dictionary.TryGetValue(key, out var value) ? PropertyListObject.FromPList(value) : null;
    }

    public sealed class NSNotification : NSObject
    {
        /// <summary>
        /// The name is ignored, so this stub's notification carries no name.
        /// </summary>
        public NSNotification(string name)
        {
        }
    }

    public sealed class NSError : NSObject
    {
        public NSError(string description) => LocalizedDescription = description;

        public string LocalizedDescription { get; }
    }

    public sealed class NSProcessInfo : NSObject
    {
        public static NSProcessInfo ProcessInfo { get; } = new();

        /// <summary>
        /// Gives .NET's description of the host OS, not macOS's "Version … (Build …)" text.
        /// </summary>
        public string OperatingSystemVersionString => RuntimeInformation.OSDescription;
    }

    public sealed class NSBundle : NSObject
    {
        public static NSBundle MainBundle { get; } = new();

        /// <summary>
        /// The app's own folder stands for its bundle's Resources folder.
        /// </summary>
        public string ResourcePath => AppContext.BaseDirectory;
    }

    /// <summary>
    /// The object form of a property list value that has no class of its own here.
    /// </summary>
    internal sealed class PropertyListObject : NSObject
    {
        public PropertyListObject(PList.NSObject value) => Value = value;

        public PList.NSObject Value { get; }

        public static NSObject FromPList(PList.NSObject value) => value switch
        {
            PList.NSString text => new NSString(text.Content),
            PList.NSNumber number => new NSNumber(number),
            PList.NSData data => NSData.FromArray(data.Bytes),
            _ => new PropertyListObject(value),
        };

        public override string ToString() => Value.ToString();
    }

    public enum NSPropertyListFormat : ulong
    {
        OpenStep = 1,
        Xml = 100,
        Binary = 200,
    }

    public static class NSPropertyListSerialization
    {
        /// <summary>
        /// Reads an XML, binary or ASCII property list; the format found is returned in format.
        /// </summary>
        public static NSObject PropertyListWithData(NSData data, ref NSPropertyListFormat format, out NSError error)
        {
            var bytes = data.ToArray();

            try
            {
                var value = PList.PropertyListParser.Parse(bytes);
                var head = System.Text.Encoding.ASCII.GetString(bytes, 0, Math.Min(8, bytes.Length));
                format = head.StartsWith("bplist") ? NSPropertyListFormat.Binary
                    : head.TrimStart().StartsWith("<") ? NSPropertyListFormat.Xml : NSPropertyListFormat.OpenStep;
                error = null;
                return new PropertyListObject(value);
            }
            catch (Exception e)
            {
                error = new NSError(e.Message);
                return null;
            }
        }

        public static NSData DataWithPropertyList(NSObject plist, NSPropertyListFormat format, out NSError error)
        {
            var value = ((PropertyListObject)plist).Value;
            error = null;

            // Any format other than binary or XML is written here as ASCII text. Apple's
            // NSPropertyListSerialization does not support writing the OpenStep format and reports
            // an error instead. This stub never sets error and needs a PropertyListObject,
            // throwing an InvalidCastException on any other NSObject.
            return format switch
            {
                NSPropertyListFormat.Binary => NSData.FromArray(PList.BinaryPropertyListWriter.WriteToArray(value)),
                NSPropertyListFormat.Xml => NSData.FromArray(System.Text.Encoding.UTF8.GetBytes(value.ToXmlPropertyList())),
                _ => NSData.FromArray(System.Text.Encoding.UTF8.GetBytes(value is PList.NSDictionary dictionary
                    ? dictionary.ToASCIIPropertyList()
                    : ((PList.NSArray)value).ToASCIIPropertyList())),
            };
        }
    }

    /// <summary>
    /// Protocol of objects that can be written to and read from a keyed archive.
    /// </summary>
    public interface INSSecureCoding
    {
    }

    public abstract class NSCoding : NSObject
    {
        public abstract void EncodeTo(NSCoder encoder);
    }

    public abstract class NSCoder : NSObject
    {
        public abstract void Encode(NSObject value, string key);

        public abstract void Encode(long value, string key);

        public abstract NSObject DecodeObject(string key);

        public abstract long DecodeLong(string key);

        /// <summary>
        /// An archive escapes keys that start with '$' with one more '$'.
        /// </summary>
        internal static string Escape(string key) => key.StartsWith("$") ? "$" + key : key;
    }

    /// <summary>
    /// Writes an object graph as a keyed archive: a binary property list whose $objects start
    /// with "$null" and whose $top names the root object.
    /// </summary>
    public sealed class NSKeyedArchiver : NSCoder
    {
        private readonly PList.NSArray _objects = new(0) { new PList.NSString("$null") };
        private readonly Dictionary<object, PList.UID> _uids = new(ReferenceEqualityComparer.Instance);
        private readonly Dictionary<string, PList.UID> _classes = new();
        private PList.NSDictionary _current;

        private NSKeyedArchiver()
        {
        }

        public static NSData ArchivedDataWithRootObject(NSObject root)
        {
            var archiver = new NSKeyedArchiver();
            var archive = new PList.NSDictionary
            {
                { "$archiver", new PList.NSString("NSKeyedArchiver") },
                { "$version", new PList.NSNumber(100000) },
                { "$top", new PList.NSDictionary { { "root", archiver.Add(root) } } },
                { "$objects", archiver._objects },
            };
            return NSData.FromArray(PList.BinaryPropertyListWriter.WriteToArray(archive));
        }

        public override void Encode(NSObject value, string key) => _current[Escape(key)] = Add(value);

        public override void Encode(long value, string key) => _current[Escape(key)] = new PList.NSNumber(value);

        public override NSObject DecodeObject(string key) => throw new InvalidOperationException("An archiver only encodes.");

        public override long DecodeLong(string key) => throw new InvalidOperationException("An archiver only encodes.");

        private PList.UID Add(NSObject value)
        {
            if (value is null)
            {
                return new PList.UID(0UL);
            }

            if (_uids.TryGetValue(value, out var known))
            {
                return known;
            }

            var uid = new PList.UID((ulong)_objects.Count);
            _uids[value] = uid;

            switch (value)
            {
                case NSString text:
                    _objects.Add(new PList.NSString(text.ToString()));
                    break;
                case NSCoding coding:
                    var encoded = new PList.NSDictionary();
                    _objects.Add(encoded);
                    var names = ClassNames(coding.GetType());
                    encoded["$class"] = AddClass(names[0], names);
                    var outer = _current;
                    _current = encoded;
                    coding.EncodeTo(this);
                    _current = outer;
                    break;
                default:
                    throw new ArgumentException($"{value.GetType().Name} cannot be archived.");
            }

            return uid;
        }

        private PList.UID AddClass(string name, IReadOnlyList<string> classes)
        {
            if (!_classes.TryGetValue(name, out var uid))
            {
                uid = new PList.UID((ulong)_objects.Count);
                _objects.Add(new PList.NSDictionary
                {
                    { "$classname", new PList.NSString(name) },
                    { "$classes", new PList.NSArray(classes.Select(item => (PList.NSObject)new PList.NSString(item)).ToArray()) },
                });
                _classes[name] = uid;
            }

            return uid;
        }

        /// <summary>
        /// The registered names of the type and its bases, ending with NSObject.
        /// </summary>
        private static string[] ClassNames(Type type)
        {
            var names = new List<string>();

            for (; type is not null && type != typeof(NSObject); type = type.BaseType)
            {
                if (type.GetCustomAttribute<RegisterAttribute>(false) is { } register)
                {
                    names.Add(register.Name);
                }
            }

            names.Add("NSObject");
            return names.ToArray();
        }
    }

    /// <summary>
    /// Reads a keyed archive back. A class is found by its [Register] name and built through its
    /// initWithCoder: constructor.
    /// </summary>
    public sealed class NSKeyedUnarchiver : NSCoder
    {
        private readonly PList.NSArray _objects;
        private readonly Dictionary<ulong, NSObject> _decoded = new();
        private PList.NSDictionary _current;

        private NSKeyedUnarchiver(PList.NSArray objects) => _objects = objects;

        public static NSObject UnarchiveObject(NSData data)
        {
            var archive = (PList.NSDictionary)PList.PropertyListParser.Parse(data.ToArray());
            var top = (PList.NSDictionary)archive["$top"];
            return new NSKeyedUnarchiver((PList.NSArray)archive["$objects"]).Decode((PList.UID)(top["root"] ?? top.Values.First()));
        }

        public override void Encode(NSObject value, string key) => throw new InvalidOperationException("An unarchiver only decodes.");

        public override void Encode(long value, string key) => throw new InvalidOperationException("An unarchiver only decodes.");

        public override NSObject DecodeObject(string key)
            => _current.TryGetValue(Escape(key), out var value)
                ? value is PList.UID uid ? Decode(uid) : PropertyListObject.FromPList(value)
                : null;

        public override long DecodeLong(string key)
            => _current.TryGetValue(Escape(key), out var value) && value is PList.NSNumber number ? number.ToLong() : 0;

        private NSObject Decode(PList.UID uid)
        {
            var index = uid.ToUInt64();

            if (index == 0)
            {
                return null;
            }

            if (_decoded.TryGetValue(index, out var known))
            {
                return known;
            }

            if (_objects[(int)index] is not PList.NSDictionary encoded || !encoded.ContainsKey("$class"))
            {
                return _decoded[index] = PropertyListObject.FromPList(_objects[(int)index]);
            }

            var className = ((PList.NSDictionary)_objects[(int)((PList.UID)encoded["$class"]).ToUInt64()])["$classname"].ToString();
            // NSSet and NSMutableSet come back here as an NSArray, in archive order. Foundation's
            // unarchiver would give a set.
            NSObject decoded = className switch
            {
                "NSString" or "NSMutableString" => new NSString(encoded["NS.string"].ToString()),
                "NSData" or "NSMutableData" => NSData.FromArray(((PList.NSData)encoded["NS.data"]).Bytes),
                "NSArray" or "NSMutableArray" or "NSSet" or "NSMutableSet" => new NSArray(((PList.NSArray)encoded["NS.objects"])
                    .Select(item => Decode((PList.UID)item)).ToArray()),
                _ => null,
            };

            if (decoded is null)
            {
                var type = FindRegisteredType(className)
                           ?? throw new InvalidOperationException($"No class is registered as {className}.");
                var outer = _current;
                _current = encoded;
                decoded = (NSObject)Activator.CreateInstance(type, this);
                _current = outer;
            }

            return _decoded[index] = decoded;
        }

        private static Type FindRegisteredType(string className)
            => AppDomain.CurrentDomain.GetAssemblies()
                .SelectMany(assembly =>
                {
                    try
                    {
                        return assembly.GetTypes();
                    }
                    catch (ReflectionTypeLoadException e)
                    {
                        return e.Types.Where(type => type is not null);
                    }
                })
                .FirstOrDefault(type => !type.IsAbstract && typeof(NSObject).IsAssignableFrom(type)
                                        && type.GetCustomAttribute<RegisterAttribute>(false)?.Name == className
                                        && type.GetConstructor(new[] { typeof(NSCoder) }) is not null);
    }
}
