// Stand-in for Xamarin.Forms: the XAML loader that builds a page from its embedded .xaml at run time.
using System;
using System.Collections;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;

namespace Xamarin.Forms
{
    static class XamlConvert
    {
        public static object ToType(object value, Type type)
        {
            if (value == null || type.IsInstanceOfType(value))
                return value;
            if (type == typeof(string))
                return value.ToString();
            var text = value as string;
            if (text == null)
                return Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
            if (type.IsEnum)
                return System.Enum.Parse(type, text, true);
            if (type == typeof(double) && !double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out _))
                return Device.GetNamedSize((NamedSize)System.Enum.Parse(typeof(NamedSize), text), null);
            if (type == typeof(Color) && text.StartsWith("#"))
                return Color.FromHex(text);
            if (type == typeof(Color) || type == typeof(LayoutOptions) || type == typeof(Keyboard))
                return type.GetField(text)?.GetValue(null) ?? type.GetProperty(text).GetValue(null);
            if (type == typeof(ImageSource))
                return ImageSource.FromFile(text);
            if (type == typeof(Thickness))
            {
                var parts = text.Split(',').Select(part => double.Parse(part, CultureInfo.InvariantCulture)).ToArray();
                return parts.Length == 1 ? new Thickness(parts[0]) : parts.Length == 2 ? new Thickness(parts[0], parts[1]) : new Thickness(parts[0], parts[1], parts[2], parts[3]);
            }
            if (type == typeof(GridLength))
            {
                if (text == "Auto")
                    return GridLength.Auto;
                if (text.EndsWith("*"))
                    return new GridLength(text.Length == 1 ? 1 : double.Parse(text.TrimEnd('*'), CultureInfo.InvariantCulture), GridUnitType.Star);
                return new GridLength(double.Parse(text, CultureInfo.InvariantCulture));
            }
            if (type == typeof(Type))
                return XamlLoader.ResolveType(XamlLoader.FormsNamespace, text, null);
            return Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
        }
    }

    sealed class XamlLoader
    {
        public const string FormsNamespace = "http://xamarin.com/schemas/2014/forms";
        static readonly XNamespace X = "http://schemas.microsoft.com/winfx/2009/xaml";

        readonly object m_root;
        readonly Element m_scope;
        ResourceDictionary m_resources;

        public XamlLoader(object root, Element scope)
        {
            m_root = root;
            m_scope = scope;
        }

        public static Type ResolveType(string ns, string name, Assembly local)
        {
            if (ns == FormsNamespace)
                return typeof(View).Assembly.GetType("Xamarin.Forms." + name);
            var parts = ns.Substring("clr-namespace:".Length).Split(';');
            var assembly = parts.Length > 1 ? Assembly.Load(new AssemblyName(parts[1].Substring("assembly=".Length))) : local;
            return assembly.GetType(parts[0] + "." + name);
        }

        Type Resolve(XName name)
        {
            return ResolveType(name.NamespaceName, name.LocalName, m_root.GetType().Assembly);
        }

        public object Create(XElement element)
        {
            var type = Resolve(element.Name);
            if (element.Name.LocalName == "OnPlatform")
            {
                var valueType = ResolveType(FormsNamespace, (string)element.Attribute(X + "TypeArguments"), null);
                var value = (string)element.Attribute(Device.RuntimePlatform) ?? (string)element.Attribute("Default");
                return value == null ? Activator.CreateInstance(valueType) : XamlConvert.ToType(value, valueType);
            }
            if (type == typeof(DataTemplate))
            {
                var content = element.Elements().First();
                return new DataTemplate(() =>
                {
                    var loader = new XamlLoader(m_root, null);
                    var cell = loader.Create(content);
                    return cell;
                });
            }
            if (!element.HasElements && !string.IsNullOrWhiteSpace(element.Value))
                return XamlConvert.ToType(element.Value.Trim(), type);
            var instance = Activator.CreateInstance(type);
            m_resources = instance as ResourceDictionary ?? m_resources;
            Fill(instance, element);
            return instance;
        }

        public void Fill(object target, XElement element)
        {
            foreach (var attribute in element.Attributes().Where(a => !a.IsNamespaceDeclaration))
            {
                if (attribute.Name == X + "Name")
                {
                    var scope = m_scope ?? target as Element;
                    scope?.RegisterName(attribute.Value, target);
                    if (target is Element named)
                        named.XName = attribute.Value;
                }
                else if (attribute.Name.Namespace != X)
                    SetMember(target, attribute.Name, attribute.Value);
            }
            foreach (var child in element.Elements())
            {
                var dot = child.Name.LocalName.IndexOf('.');
                if (dot < 0)
                {
                    AddContent(target, child, Create(child));
                    continue;
                }
                var property = target.GetType().GetProperty(child.Name.LocalName.Substring(dot + 1));
                foreach (var value in child.Elements().Select(Create))
                {
                    if (property.GetValue(target) is IList list && !(value is IList))
                        list.Add(value);
                    else
                        property.SetValue(target, XamlConvert.ToType(value, property.PropertyType));
                }
            }
        }

        void AddContent(object target, XElement element, object value)
        {
            if (target is ResourceDictionary resources)
            {
                resources[(string)element.Attribute(X + "Key") ?? ((Style)value).TargetType.FullName] = value;
                return;
            }
            var name = target.GetType().GetCustomAttribute<ContentPropertyAttribute>(true).Name;
            var property = target.GetType().GetProperty(name);
            if (property.GetValue(target) is IList list)
                list.Add(value);
            else
                property.SetValue(target, value);
        }

        object FindResource(string key)
        {
            // Only the most recently created ResourceDictionary or the application's resources are
            // searched, unlike Xamarin.Forms, which walks up the element's parents and their
            // resource dictionaries.
            var resources = m_resources ?? Application.Current?.Resources;
            object value = null;
            resources?.TryGetValue(key, out value);
            return value;
        }

        void SetMember(object target, XName name, string text)
        {
            var local = name.LocalName;
            var dot = local.IndexOf('.');
            if (dot >= 0)
            {
                var owner = Resolve(name.Namespace == XNamespace.None ? XName.Get(local.Substring(0, dot), FormsNamespace) : name.Namespace + local.Substring(0, dot));
                var setter = owner.GetMethod("Set" + local.Substring(dot + 1), BindingFlags.Public | BindingFlags.Static);
                setter.Invoke(null, new[] { target, XamlConvert.ToType(text, setter.GetParameters()[1].ParameterType) });
                return;
            }
            var type = target.GetType();
            var evt = type.GetEvent(local);
            if (evt != null)
            {
                var method = m_root.GetType().GetMethod(text, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                evt.AddEventHandler(target, Delegate.CreateDelegate(evt.EventHandlerType, m_root, method));
                return;
            }
            var property = type.GetProperty(local);
            object value = text;
            if (text.StartsWith("{") && text.EndsWith("}"))
            {
                var body = text.Substring(1, text.Length - 2).Trim();
                var space = body.IndexOf(' ');
                var kind = space < 0 ? body : body.Substring(0, space);
                var argument = space < 0 ? string.Empty : body.Substring(space + 1).Trim();
                if (kind == "Binding")
                {
                    var binding = ParseBinding(argument);
                    if (typeof(BindingBase).IsAssignableFrom(property.PropertyType))
                        property.SetValue(target, binding);
                    else
                        ((BindableObject)target).SetBinding(local, binding);
                    return;
                }
                // The resource is read once and copied in, unlike Xamarin.Forms, which keeps a
                // DynamicResource linked so later changes reach the property, and throws for a
                // StaticResource key it cannot find. Here a missing StaticResource is passed on as
                // null.
                value = FindResource(argument);
                if (value == null && kind == "DynamicResource")
                    return;
            }
            property.SetValue(target, XamlConvert.ToType(value, property.PropertyType));
        }

        static Binding ParseBinding(string text)
        {
            var binding = new Binding();
            var parts = new System.Collections.Generic.List<string>();
            var quoted = false;
            var start = 0;
            for (var i = 0; i <= text.Length; i++)
            {
                if (i == text.Length || (text[i] == ',' && !quoted))
                {
                    parts.Add(text.Substring(start, i - start).Trim());
                    start = i + 1;
                }
                else if (text[i] == '\'')
                    quoted = !quoted;
            }
            // Only Path, Mode and StringFormat are read, and any other key is ignored, unlike
            // Xamarin.Forms, which also honours Converter, Source and other binding properties.
            foreach (var part in parts.Where(p => p.Length > 0))
            {
                var equals = part.IndexOf('=');
                var key = equals < 0 ? "Path" : part.Substring(0, equals).Trim();
                var value = equals < 0 ? part : part.Substring(equals + 1).Trim().Trim('\'');
                if (key == "Path")
                    binding.Path = value;
                else if (key == "Mode")
                    binding.Mode = (BindingMode)System.Enum.Parse(typeof(BindingMode), value);
                else if (key == "StringFormat")
                    binding.StringFormat = value;
            }
            return binding;
        }
    }
}

namespace Xamarin.Forms.Xaml
{
    public enum XamlCompilationOptions { Skip = 1, Compile = 2 }

    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Assembly | AttributeTargets.Module)]
    public sealed class XamlCompilationAttribute : Attribute
    {
        public XamlCompilationOptions XamlCompilationOptions { get; set; }

        public XamlCompilationAttribute(XamlCompilationOptions xamlCompilationOptions)
        {
            XamlCompilationOptions = xamlCompilationOptions;
        }
    }

    public static class Extensions
    {
        /// <summary>
        /// Here the string names a manifest resource in the view's assembly, unlike Xamarin.Forms,
        /// whose string overload takes the XAML markup itself.
        /// </summary>
        public static TXaml LoadFromXaml<TXaml>(this TXaml view, string resourceName)
        {
            using (var stream = view.GetType().Assembly.GetManifestResourceStream(resourceName))
                new XamlLoader(view, view as Element).Fill(view, XDocument.Load(stream).Root);
            return view;
        }
    }
}
