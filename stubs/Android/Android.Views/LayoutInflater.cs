// Plain stand-in for Android's LayoutInflater: builds view trees from Resources/layout/<name>.axml (the Android host cannot run here).
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Android.Content;
using Android.Content.Res;
using Android.Util;

namespace Android.Views
{
    /// <summary>
    /// Builds view trees from layout files: the file is <c>layout/&lt;name&gt;.axml</c> (or .xml) in the resources folder, the name
    /// being that of the <c>Resource.Layout</c> constant. Elements name framework views (TextView), support/third-party views by
    /// Java name (android.support.v7.widget.RecyclerView) or any view by .NET full name in any letter case
    /// (raldalia.droid.controls.XYSlider); &lt;include&gt;, &lt;merge&gt;, &lt;fragment&gt; and &lt;view class=".."&gt; work too.
    /// Views are made through their (Context, IAttributeSet) constructors. Binding layers hook in through <see cref="Factory"/>
    /// (per inflater) or <see cref="DefaultFactory"/> (all inflaters), which may call <see cref="CreateView"/> and then bind.
    /// </summary>
    public class LayoutInflater : Java.Lang.Object
    {
        private static readonly ConcurrentDictionary<string, Type> _types = new ConcurrentDictionary<string, Type>(StringComparer.OrdinalIgnoreCase);
        private static readonly string[] _prefixes = { "Android.Widget.", "Android.Views.", "Android.Webkit." };

        /// <summary>An inflater for a context.</summary>
        protected LayoutInflater(Context context) { Context = context; }

        /// <summary>The inflater of a context.</summary>
        public static LayoutInflater From(Context context) => new LayoutInflater(context);

        /// <summary>Creates views for layout elements; return null to leave an element to the inflater.</summary>
        public interface IFactory
        {
            /// <summary>Creates the view of an element (name as written in the layout), or returns null.</summary>
            View OnCreateView(View parent, string name, Context context, IAttributeSet attrs);
        }

        /// <summary>The factory every inflater uses unless it has its own (e.g. the MvvmCross binding layer's).</summary>
        public static IFactory DefaultFactory { get; set; }

        /// <summary>The context views are made with.</summary>
        public Context Context { get; }
        /// <summary>This inflater's factory (falls back to <see cref="DefaultFactory"/>).</summary>
        public IFactory Factory { get; set; }

        /// <summary>A copy of this inflater (with its factory) for another context.</summary>
        public virtual LayoutInflater CloneInContext(Context newContext) => new LayoutInflater(newContext) { Factory = Factory };

        /// <summary>Inflates a layout, attaching it to root when one is given.</summary>
        public View Inflate(int resource, ViewGroup root) => Inflate(resource, root, root != null);

        /// <summary>Inflates a layout; returns root when attaching to it, else the layout's top view (with root's layout params).</summary>
        public virtual View Inflate(int resource, ViewGroup root, bool attachToRoot)
        {
            var (source, element) = LoadLayout(resource);
            if (element.Name.LocalName == "merge")
            {
                if (root == null || !attachToRoot)
                {
                    throw new InflateException("<merge /> can be used only with a valid ViewGroup root and attachToRoot=true");
                }
                InflateChildren(element, root, source);
                return root;
            }
            var attrs = new XmlAttributeSet(element, source);
            var view = CreateViewFromElement(root, element, attrs, source);
            if (root != null)
            {
                view.LayoutParameters = root.GenerateLayoutParams(attrs);
            }
            if (view is ViewGroup group)
            {
                InflateChildren(element, group, source);
            }
            if (root != null && attachToRoot)
            {
                root.AddView(view, view.LayoutParameters);
                return root;
            }
            return view;
        }

        /// <summary>Makes the view of an element name without any factory: resolves the type and calls its (Context, IAttributeSet) constructor.</summary>
        public virtual View CreateView(View parent, string name, Context context, IAttributeSet attrs)
        {
            var type = FindViewType(name) ?? throw new InflateException($"{attrs?.PositionDescription}: Error inflating class {name} (no such view type)");
            try
            {
                var ctor = type.GetConstructor(new[] { typeof(Context), typeof(IAttributeSet) });
                return (View)(ctor != null ? ctor.Invoke(new object[] { context, attrs }) : Activator.CreateInstance(type, context));
            }
            catch (TargetInvocationException e)
            {
                throw new InflateException($"{attrs?.PositionDescription}: Error inflating class {name}: {e.InnerException?.Message}", e.InnerException);
            }
        }

        /// <summary>The view type of an element name: framework short names, or full .NET/Java names compared ignoring case; null when none.</summary>
        public static Type FindViewType(string name) => _types.GetOrAdd(name, n =>
        {
            var views = AppDomain.CurrentDomain.GetAssemblies().Where(a => !a.IsDynamic)
                .SelectMany(a => { try { return a.GetTypes(); } catch (ReflectionTypeLoadException e) { return e.Types.Where(t => t != null).ToArray(); } })
                .Where(t => typeof(View).IsAssignableFrom(t) && !t.IsAbstract).ToList();
            return n.Contains('.')
                ? views.FirstOrDefault(t => string.Equals(t.FullName, n, StringComparison.OrdinalIgnoreCase))
                : _prefixes.Select(p => views.FirstOrDefault(t => t.FullName == p + n)).FirstOrDefault(t => t != null) ?? views.FirstOrDefault(t => t.Name == n);
        });

        /// <summary>The path of a layout file (null when the id is not a known layout).</summary>
        public static string LayoutPath(int resource)
        {
            var (kind, name) = ResourceTable.GetName(resource);
            if (kind != "Layout")
            {
                return null;
            }
            string dir = Path.Combine(Resources.Directory, "layout");
            return new[] { ".axml", ".xml" }.Select(ext => Path.Combine(dir, name + ext)).FirstOrDefault(File.Exists)
                ?? (Directory.Exists(dir) ? Directory.GetFiles(dir).FirstOrDefault(f => string.Equals(Path.GetFileNameWithoutExtension(f), name, StringComparison.OrdinalIgnoreCase)) : null)
                ?? Path.Combine(dir, name + ".axml");
        }

        /// <summary>The id an android:id value names ("@+id/x", "@id/x", "@android:id/x"); new names get new ids.</summary>
        public static int IdOf(string value) => value == null ? 0 : ResourceIdOf(value);

        /// <summary>The id of a resource reference "@[+][android:]type/name" (allocated for new ids; 0 when unknown).</summary>
        public static int ResourceIdOf(string reference)
        {
            int slash = reference.IndexOf('/');
            if (!reference.StartsWith("@", StringComparison.Ordinal) || slash < 0)
            {
                return 0;
            }
            string type = reference.Substring(1, slash - 1).TrimStart('+'), name = reference.Substring(slash + 1);
            bool framework = type.StartsWith("android:", StringComparison.Ordinal);
            type = framework ? type.Substring(8) : type;
            string kind = type == "dimen" ? "Dimension" : type == "bool" ? "Boolean" : type == "anim" ? "Animation" : char.ToUpperInvariant(type[0]) + type.Substring(1);
            if (framework)
            {
                return ResourceTable.GetId("android:" + kind, char.ToUpperInvariant(name[0]) + name.Substring(1));
            }
            return ResourceTable.GetId(kind, name, kind == "Id");
        }

        private static (string Source, XElement Root) LoadLayout(int resource)
        {
            string path = LayoutPath(resource) ?? throw new Resources.NotFoundException($"Layout resource ID #0x{resource:x}");
            if (!File.Exists(path))
            {
                throw new Resources.NotFoundException($"Layout resource ID #0x{resource:x}: {path} does not exist");
            }
            return ("layout/" + Path.GetFileName(path), XDocument.Load(path, LoadOptions.SetLineInfo).Root);
        }

        private View CreateViewFromElement(View parent, XElement element, IAttributeSet attrs, string source)
        {
            string name = element.Name.LocalName == "view" ? (string)element.Attribute("class") : element.Name.LocalName;
            if (name == "fragment")
            {
                string className = attrs.GetAttributeValue(View.AndroidNamespace, "name") ?? (string)element.Attribute("class");
                var activity = Context as Android.Support.V4.App.FragmentActivity
                    ?? throw new InflateException($"{attrs.PositionDescription}: <fragment> needs a FragmentActivity context");
                return activity.SupportFragmentManager.InflateFragment(className, IdOf(attrs.GetAttributeValue(View.AndroidNamespace, "id")),
                    attrs.GetAttributeValue(View.AndroidNamespace, "tag"), parent as ViewGroup, attrs);
            }
            return (Factory ?? DefaultFactory)?.OnCreateView(parent, name, Context, attrs) ?? CreateView(parent, name, Context, attrs);
        }

        private void InflateChildren(XElement element, ViewGroup parent, string source)
        {
            foreach (var child in element.Elements())
            {
                if (child.Name.LocalName == "include")
                {
                    int layout = ResourceIdOf((string)child.Attribute("layout") ?? string.Empty);
                    var included = Inflate(layout, parent, false);
                    var attrs = new XmlAttributeSet(child, source);
                    if (attrs.GetAttributeValue(View.AndroidNamespace, "id") is string id)
                    {
                        included.Id = IdOf(id);
                    }
                    if (attrs.GetAttributeValue(View.AndroidNamespace, "layout_width") != null)
                    {
                        included.LayoutParameters = parent.GenerateLayoutParams(attrs);
                    }
                    parent.AddView(included, included.LayoutParameters);
                    continue;
                }
                if (child.Name.LocalName == "requestFocus")
                {
                    continue;
                }
                var childAttrs = new XmlAttributeSet(child, source);
                var view = CreateViewFromElement(parent, child, childAttrs, source);
                if (view.Parent == null)
                {
                    parent.AddView(view, parent.GenerateLayoutParams(childAttrs));
                }
                if (view is ViewGroup group && child.Name.LocalName != "fragment")
                {
                    InflateChildren(child, group, source);
                }
            }
        }
    }

    /// <summary>Thrown when a layout cannot be inflated.</summary>
    public class InflateException : Java.Lang.RuntimeException
    {
        /// <summary>Creates the exception.</summary>
        public InflateException(string message, Exception inner = null) : base(message + (inner != null ? Environment.NewLine + inner : string.Empty)) { }
    }
}
