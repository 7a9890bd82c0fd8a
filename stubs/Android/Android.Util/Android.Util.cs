// Plain stand-in for Android's Android.Util (attribute sets, metrics, logging) and the framework Android.Resource ids (the Android host cannot run here).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Xml.Linq;

namespace Android.Util
{
    /// <summary>The attributes of a layout element.</summary>
    public interface IAttributeSet
    {
        /// <summary>Number of attributes.</summary>
        int AttributeCount { get; }
        /// <summary>Local name of an attribute (e.g. "MvxBind" for local:MvxBind).</summary>
        string GetAttributeName(int index);
        /// <summary>Namespace URI of an attribute.</summary>
        string GetAttributeNamespace(int index);
        /// <summary>Raw value of an attribute.</summary>
        string GetAttributeValue(int index);
        /// <summary>Raw value of the attribute with this local name (in the namespace, or any namespace when null); null when absent.</summary>
        string GetAttributeValue(string namespaceUri, string name);
        /// <summary>Where the element is, e.g. "layout/delta_login line 12".</summary>
        string PositionDescription { get; }
    }

    /// <summary>An attribute set read from a layout XML element (or built in code).</summary>
    public sealed class XmlAttributeSet : IAttributeSet
    {
        private readonly List<(string Namespace, string Name, string Value)> _attributes;

        /// <summary>The attributes of an element.</summary>
        public XmlAttributeSet(XElement element, string source)
            : this(element.Attributes().Where(a => !a.IsNamespaceDeclaration).Select(a => (a.Name.NamespaceName, a.Name.LocalName, a.Value)),
                   $"{source} line {((IXmlLineInfo)element).LineNumber}")
        {
            Element = element;
        }

        /// <summary>Attributes given as (namespace, local name, value).</summary>
        public XmlAttributeSet(IEnumerable<(string Namespace, string Name, string Value)> attributes, string position = "code")
        {
            _attributes = attributes.ToList();
            PositionDescription = position;
        }

        /// <summary>The layout element, when read from XML.</summary>
        public XElement Element { get; }
        /// <inheritdoc/>
        public int AttributeCount => _attributes.Count;
        /// <inheritdoc/>
        public string PositionDescription { get; }
        /// <inheritdoc/>
        public string GetAttributeName(int index) => _attributes[index].Name;
        /// <inheritdoc/>
        public string GetAttributeNamespace(int index) => _attributes[index].Namespace;
        /// <inheritdoc/>
        public string GetAttributeValue(int index) => _attributes[index].Value;

        /// <inheritdoc/>
        public string GetAttributeValue(string namespaceUri, string name)
        {
            foreach (var a in _attributes)
            {
                if (a.Name == name && (namespaceUri == null || a.Namespace == namespaceUri))
                {
                    return a.Value;
                }
            }
            return null;
        }
    }

    /// <summary>Display metrics of the pretend screen.</summary>
    public class DisplayMetrics : Java.Lang.Object
    {
        /// <summary>Logical density (pixels per dp).</summary>
        public float Density { get; set; } = 3f;
        /// <summary>Font scaling density (pixels per sp).</summary>
        public float ScaledDensity { get; set; } = 3f;
        /// <summary>Width in pixels.</summary>
        public int WidthPixels { get; set; } = 1080;
        /// <summary>Height in pixels.</summary>
        public int HeightPixels { get; set; } = 1920;
        /// <summary>Horizontal dots per inch.</summary>
        public float Xdpi { get; set; } = 480f;
    }

    /// <summary>A resolved attribute value.</summary>
    public class TypedValue : Java.Lang.Object
    {
        /// <summary>The resource the value refers to.</summary>
        public int ResourceId { get; set; }
    }

    /// <summary>Units of dimension values.</summary>
    public enum ComplexUnitType
    {
        Px = 0, Dip = 1, Sp = 2
    }

    /// <summary>Logcat: writes to standard error.</summary>
    public static class Log
    {
        /// <summary>Logs an error; returns the characters written.</summary>
        public static int Error(string tag, string msg)
        {
            string line = $"E/{tag}: {msg}";
            Console.Error.WriteLine(line);
            return line.Length;
        }
    }
}

namespace Android
{
    /// <summary>Framework resource ids.</summary>
    public sealed class Resource
    {
        /// <summary>Framework view ids.</summary>
        public sealed class Id
        {
            /// <summary>The content frame of every window.</summary>
            public const int Content = 16908290;

            /// <summary>The text field of an input dialog.</summary>
            public const int Input = 16908297;
        }

        /// <summary>Framework theme attributes.</summary>
        public sealed class Attribute
        {
            /// <summary>The theme's selectable item background.</summary>
            public const int SelectableItemBackground = 16843534;
        }
    }
}
