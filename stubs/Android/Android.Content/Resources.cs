// Plain stand-in for Android's Android.Content.Res (resources read from Resources/values/*.xml, assets) (the Android host cannot run here).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Util;

namespace Android.Content.Res
{
    /// <summary>
    /// The resource ids of the loaded assemblies: the constants of every nested class of a class named <c>Resource</c>
    /// (e.g. Raldalia.Droid.Resource.Layout.delta_login), by kind ("Layout", "Id", "String", ...) and name.
    /// Names not in any class (e.g. new <c>@+id/</c> ids in layouts) get fresh ids.
    /// </summary>
    public static class ResourceTable
    {
        private static readonly object _lock = new object();
        private static readonly Dictionary<string, int> _ids = new Dictionary<string, int>();
        private static readonly Dictionary<int, (string Kind, string Name)> _names = new Dictionary<int, (string, string)>();
        private static readonly Dictionary<int[], string> _styleables = new Dictionary<int[], string>(ReferenceEqualityComparer.Instance);
        private static readonly HashSet<Assembly> _scanned = new HashSet<Assembly>();
        private static int _nextId = 0x7f300000;

        /// <summary>The id of a resource, or 0 when unknown (allocate: give it a new id instead).</summary>
        public static int GetId(string kind, string name, bool allocate = false)
        {
            lock (_lock)
            {
                Scan();
                if (_ids.TryGetValue(kind + "/" + name, out int id) || !allocate)
                {
                    return id;
                }
                id = _nextId++;
                _ids[kind + "/" + name] = id;
                _names[id] = (kind, name);
                return id;
            }
        }

        /// <summary>The kind and name of a resource id; null name when unknown.</summary>
        public static (string Kind, string Name) GetName(int id)
        {
            lock (_lock)
            {
                Scan();
                return _names.TryGetValue(id, out var entry) ? entry : (null, null);
            }
        }

        /// <summary>The attribute names of a styleable array (from its <c>Name_attr</c> index constants), by index.</summary>
        public static string[] GetStyleableAttributes(int[] styleable)
        {
            lock (_lock)
            {
                Scan();
                var result = new string[styleable?.Length ?? 0];
                if (styleable != null && _styleables.TryGetValue(styleable, out var group))
                {
                    foreach (var entry in _ids.Where(e => e.Key.StartsWith("Styleable/" + group + "_", StringComparison.Ordinal)))
                    {
                        if (entry.Value >= 0 && entry.Value < result.Length)
                        {
                            result[entry.Value] = entry.Key.Substring(("Styleable/" + group + "_").Length);
                        }
                    }
                }
                return result;
            }
        }

        private static void Scan()
        {
            foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies().Where(a => !a.IsDynamic && !_scanned.Contains(a)))
            {
                _scanned.Add(assembly);
                Type[] types;
                try { types = assembly.GetTypes(); } catch (ReflectionTypeLoadException e) { types = e.Types.Where(t => t != null).ToArray(); }
                bool framework = assembly == typeof(ResourceTable).Assembly;
                foreach (var type in types.Where(t => t.IsNested && t.DeclaringType.Name == "Resource" && (t.DeclaringType.Namespace == "Android") == framework))
                {
                    string kind = framework ? "android:" + type.Name : type.Name;
                    foreach (var field in type.GetFields(BindingFlags.Public | BindingFlags.Static))
                    {
                        if (field.FieldType == typeof(int))
                        {
                            int value = (int)field.GetValue(null);
                            _ids.TryAdd(kind + "/" + field.Name, value);
                            if (kind != "Styleable")
                            {
                                _names.TryAdd(value, (kind, field.Name));
                            }
                        }
                        else if (field.FieldType == typeof(int[]) && field.GetValue(null) is int[] array)
                        {
                            _styleables.TryAdd(array, field.Name);
                        }
                    }
                }
            }
        }
    }

    /// <summary>The application's resources: values read from <c>values/*.xml</c> of the resources folder
    /// (<see cref="Directory"/>), ids resolved through <see cref="ResourceTable"/>; drawables are blank.</summary>
    public class Resources : Java.Lang.Object
    {
        internal static readonly Resources Instance = new Resources();
        private Dictionary<string, object> _values;

        /// <summary>The resources folder: RALDALIA_RESOURCES_DIR, else "Resources" beside the program.</summary>
        public static string Directory =>
            Environment.GetEnvironmentVariable("RALDALIA_RESOURCES_DIR") is string dir && dir.Length > 0 ? dir : System.IO.Path.Combine(AppContext.BaseDirectory, "Resources");

        /// <summary>Screen metrics: 1080x1920 pixels at density 3 (xxhdpi).</summary>
        public DisplayMetrics DisplayMetrics { get; } = new DisplayMetrics();
        /// <summary>The current configuration.</summary>
        public Configuration Configuration { get; } = new Configuration();
        internal Theme AppTheme { get; } = new Theme();

        /// <summary>A string resource.</summary>
        public string GetString(int id) => Unescape(Resolve(Lookup(id, "String")));
        /// <summary>An integer resource.</summary>
        public int GetInteger(int id) => int.Parse(Resolve(Lookup(id, "Integer")), CultureInfo.InvariantCulture);
        /// <summary>A boolean resource.</summary>
        public bool GetBoolean(int id) => bool.Parse(Resolve(Lookup(id, "Boolean")));
        /// <summary>A colour resource.</summary>
        public Color GetColor(int id) => ParseColor(Resolve(Lookup(id, "Color")));
        /// <summary>A colour resource (themes do not change colours here).</summary>
        public Color GetColor(int id, Theme theme) => GetColor(id);
        /// <summary>A dimension resource in pixels.</summary>
        public float GetDimension(int id) => ParseDimension(Resolve(Lookup(id, "Dimension")));
        /// <summary>A dimension resource in whole pixels.</summary>
        public int GetDimensionPixelSize(int id) => (int)Math.Round(GetDimension(id));
        /// <summary>A string-array resource.</summary>
        public string[] GetStringArray(int id) => ((string[])Lookup(id, "Array")).Select(s => Unescape(Resolve(s))).ToArray();
        /// <summary>An integer-array resource.</summary>
        public int[] GetIntArray(int id) => ((string[])Lookup(id, "Array")).Select(s => int.Parse(Resolve(s), CultureInfo.InvariantCulture)).ToArray();

        /// <summary>A drawable: a colour drawable for colour resources, else a blank drawable named after the resource.</summary>
        public Drawable GetDrawable(int id)
        {
            var (kind, name) = ResourceTable.GetName(id);
            if (kind == "Color")
            {
                return new ColorDrawable(GetColor(id));
            }
            if (name == null)
            {
                throw new NotFoundException($"Resource ID #0x{id:x}");
            }
            return new Drawable.Blank(id, name);
        }

        /// <summary>A drawable for the given theme.</summary>
        public Drawable GetDrawable(int id, Theme theme) => GetDrawable(id);

        /// <summary>Resolves a raw attribute or value text: "@string/x", "@color/x", "@dimen/x", ... become their values.</summary>
        public string Resolve(object raw)
        {
            string text = raw as string;
            if (text != null && text.StartsWith("?", StringComparison.Ordinal) && text.EndsWith("actionBarSize", StringComparison.Ordinal))
            {
                return "56dp";
            }
            for (int depth = 0; text != null && text.StartsWith("@", StringComparison.Ordinal) && !text.StartsWith("@+", StringComparison.Ordinal) && depth < 10; depth++)
            {
                int slash = text.IndexOf('/');
                if (slash < 0)
                {
                    break;
                }
                string type = text.Substring(1, slash - 1), name = text.Substring(slash + 1);
                if (type == "android:color")
                {
                    return name == "white" ? "#FFFFFFFF" : name == "black" ? "#FF000000" : "#00000000";
                }
                string kind = KindOfTag(type);
                if (kind == null || !Values.TryGetValue(kind + "/" + name, out var value) || !(value is string))
                {
                    break;
                }
                text = kind == "String" ? Unescape((string)value) : (string)value;
            }
            return text;
        }

        /// <summary>Parses "#RGB", "#ARGB", "#RRGGBB" or "#AARRGGBB".</summary>
        public static Color ParseColor(string text)
        {
            string hex = text.Trim().TrimStart('#');
            if (hex.Length <= 4)
            {
                hex = string.Concat(hex.Select(c => new string(c, 2)));
            }
            uint value = uint.Parse(hex, NumberStyles.HexNumber, CultureInfo.InvariantCulture);
            return new Color((int)(hex.Length == 6 ? value | 0xFF000000 : value));
        }

        /// <summary>Parses a dimension ("16dp", "14sp", "10px", "1.5dip", "12pt", plain number = px) to pixels.</summary>
        public float ParseDimension(string text)
        {
            text = Resolve(text).Trim();
            string unit = new string(text.Reverse().TakeWhile(char.IsLetter).Reverse().ToArray());
            float number = float.Parse(text.Substring(0, text.Length - unit.Length), CultureInfo.InvariantCulture);
            switch (unit)
            {
                case "dp": case "dip": return number * DisplayMetrics.Density;
                case "sp": return number * DisplayMetrics.ScaledDensity;
                case "pt": return number * DisplayMetrics.Xdpi / 72f;
                default: return number;
            }
        }

        private object Lookup(int id, string kind)
        {
            var (foundKind, name) = ResourceTable.GetName(id);
            if (name != null && Values.TryGetValue(foundKind + "/" + name, out var value))
            {
                return value;
            }
            throw new NotFoundException($"{kind} resource ID #0x{id:x}" + (name != null ? $" ({foundKind}.{name} is not in {Directory}/values)" : string.Empty));
        }

        private Dictionary<string, object> Values
        {
            get
            {
                if (_values != null)
                {
                    return _values;
                }
                var values = new Dictionary<string, object>();
                string dir = System.IO.Path.Combine(Directory, "values");
                foreach (var file in System.IO.Directory.Exists(dir) ? System.IO.Directory.GetFiles(dir, "*.xml").OrderBy(f => f) : Enumerable.Empty<string>())
                {
                    foreach (var element in XDocument.Load(file).Root.Elements())
                    {
                        string tag = element.Name.LocalName == "item" ? (string)element.Attribute("type") : element.Name.LocalName;
                        string kind = tag != null && tag.EndsWith("array", StringComparison.Ordinal) ? "Array" : KindOfTag(tag);
                        string name = (string)element.Attribute("name");
                        if (kind != null && name != null)
                        {
                            values[kind + "/" + name.Replace('.', '_')] = kind == "Array"
                                ? element.Elements("item").Select(i => i.Value).ToArray()
                                : (object)string.Concat(element.Nodes().Select(n => n is XText t ? t.Value : n.ToString()));
                        }
                    }
                }
                return _values = values;
            }
        }

        private static string KindOfTag(string tag)
        {
            switch (tag)
            {
                case "string": return "String";
                case "color": return "Color";
                case "dimen": return "Dimension";
                case "integer": return "Integer";
                case "bool": return "Boolean";
                case "array": return "Array";
                default: return null;
            }
        }

        private static string Unescape(string text)
        {
            if (text == null)
            {
                return null;
            }
            text = text.Trim();
            if (text.Length >= 2 && text[0] == '"' && text[text.Length - 1] == '"')
            {
                text = text.Substring(1, text.Length - 2);
            }
            return text.Replace("\\n", "\n").Replace("\\'", "'").Replace("\\\"", "\"").Replace("\\@", "@");
        }

        /// <summary>Thrown when a resource is missing.</summary>
        public class NotFoundException : Java.Lang.RuntimeException
        {
            /// <summary>Creates the exception.</summary>
            public NotFoundException(string message) : base(message) { }
        }

        /// <summary>A theme: resolves the framework attributes the app asks for.</summary>
        public class Theme : Java.Lang.Object
        {
            /// <summary>Resolves a theme attribute; selectableItemBackground resolves to a (blank) drawable.</summary>
            public bool ResolveAttribute(int resid, TypedValue outValue, bool resolveRefs)
            {
                if (resid != Android.Resource.Attribute.SelectableItemBackground)
                {
                    return false;
                }
                outValue.ResourceId = ResourceTable.GetId("Drawable", "selectable_item_background", true);
                return true;
            }
        }
    }

    /// <summary>The values of one styleable group read from an attribute set (index = the group's <c>Name_attr</c> constants).</summary>
    public class TypedArray : Java.Lang.Object
    {
        private readonly Context _context;
        private readonly string[] _raw;

        internal TypedArray(Context context, IAttributeSet set, int[] attrs)
        {
            _context = context;
            var names = ResourceTable.GetStyleableAttributes(attrs);
            _raw = names.Select(n => n == null || set == null ? null : set.GetAttributeValue(null, n)).ToArray();
        }

        private Resources Res => _context.Resources;
        private string Value(int index) => index >= 0 && index < _raw.Length ? Res.Resolve(_raw[index]) : null;

        /// <summary>Whether the attribute was given.</summary>
        public bool HasValue(int index) => Value(index) != null;
        /// <summary>Releases the array.</summary>
        public void Recycle() { }
        /// <summary>The attribute as text.</summary>
        public string GetString(int index) => Value(index);
        /// <summary>The attribute as a boolean.</summary>
        public bool GetBoolean(int index, bool defValue) => Value(index) is string v ? bool.Parse(v) : defValue;
        /// <summary>The attribute as an int.</summary>
        public int GetInt(int index, int defValue) => Value(index) is string v ? int.Parse(v, CultureInfo.InvariantCulture) : defValue;
        /// <summary>The attribute as a float.</summary>
        public float GetFloat(int index, float defValue) => Value(index) is string v ? float.Parse(v, CultureInfo.InvariantCulture) : defValue;
        /// <summary>The attribute as a colour.</summary>
        public Color GetColor(int index, int defValue) => Value(index) is string v ? Resources.ParseColor(v) : new Color(defValue);
        /// <summary>The attribute as a dimension in whole pixels.</summary>
        public int GetDimensionPixelSize(int index, int defValue) => Value(index) is string v ? (int)Math.Round(Res.ParseDimension(v)) : defValue;

        /// <summary>The resource id an "@type/name" attribute refers to.</summary>
        public int GetResourceId(int index, int defValue)
        {
            string raw = index >= 0 && index < _raw.Length ? _raw[index] : null;
            int slash = raw?.IndexOf('/') ?? -1;
            if (raw == null || !raw.StartsWith("@", StringComparison.Ordinal) || slash < 0)
            {
                return defValue;
            }
            string type = raw.Substring(1, slash - 1).TrimStart('+');
            string kind = type == "dimen" ? "Dimension" : type == "bool" ? "Boolean" : char.ToUpperInvariant(type[0]) + type.Substring(1);
            return ResourceTable.GetId(kind, raw.Substring(slash + 1), kind == "Id");
        }
    }

    /// <summary>Reads the application's assets from the assets folder: RALDALIA_ASSETS_DIR, else "Assets" beside the program.</summary>
    public class AssetManager : Java.Lang.Object
    {
        internal static readonly AssetManager Instance = new AssetManager();

        /// <summary>The assets folder.</summary>
        public static string Directory =>
            Environment.GetEnvironmentVariable("RALDALIA_ASSETS_DIR") is string dir && dir.Length > 0 ? dir : System.IO.Path.Combine(AppContext.BaseDirectory, "Assets");

        /// <summary>Opens an asset (path relative to the assets folder); throws FileNotFoundException when missing.</summary>
        public Stream Open(string fileName) => File.OpenRead(System.IO.Path.Combine(Directory, fileName));
    }

    /// <summary>Device configuration.</summary>
    public class Configuration : Java.Lang.Object { }

    /// <summary>Colours of a view for its states (one colour here).</summary>
    public class ColorStateList : Java.Lang.Object
    {
        /// <summary>A list holding one colour.</summary>
        public ColorStateList(int color) { DefaultColor = color; }
        /// <summary>The colour.</summary>
        public int DefaultColor { get; }
    }
}
