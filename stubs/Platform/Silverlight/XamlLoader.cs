// Stand-in for Silverlight's XAML parser (Application.LoadComponent): builds a page's or the app's
// elements from its embedded markup, sets their properties, registers x:Name in the page's name scope,
// hooks event attributes to the page's handlers (inside data templates too), resolves StaticResource
// and, in a realised data template, Binding. Attributes naming a property that is not modelled here
// (drawing-only ones such as Margin or FontSize) and attached properties are passed over.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Xml.Linq;

namespace System.Windows
{
    internal class XamlLoader
    {
        private static readonly XNamespace X = "http://schemas.microsoft.com/winfx/2006/xaml";
        private static readonly string[] PresentationNamespaces =
            { "System.Windows", "System.Windows.Controls", "System.Windows.Media", "System.Windows.Shapes" };
        private const BindingFlags Handlers = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

        private readonly object root;
        private readonly Dictionary<string, object> names = new Dictionary<string, object>();
        private readonly object item;
        private readonly bool inTemplate;

        private XamlLoader(object root, bool inTemplate, object item)
        {
            this.root = root;
            this.inTemplate = inTemplate;
            this.item = item;
        }

        /// <summary>Loads "/Assembly;component/Path.xaml" from the component's assembly into the component.</summary>
        internal static void Load(object component, Uri resourceLocator)
        {
            var path = resourceLocator.OriginalString;
            path = path.Substring(path.IndexOf(";component/", StringComparison.Ordinal) + 11);
            var markup = ReadMarkup(component.GetType().Assembly, path);
            var loader = new XamlLoader(component, false, null);
            loader.Fill(component, markup);
            if (component is FrameworkElement element)
                element.NameScope = loader.names;
        }

        /// <summary>The markup of the XAML file at this path inside the app's package, or null.</summary>
        internal static XElement ReadMarkup(Assembly assembly, string path)
        {
            using var stream = assembly.GetManifestResourceStream(path.TrimStart('/'));
            return stream == null ? null : XDocument.Load(stream).Root;
        }

        internal static string ClassOf(XElement markup) => (string)markup.Attribute(X + "Class");

        private object Create(XElement markup)
        {
            var value = Activator.CreateInstance(Resolve(markup.Name));
            Fill(value, markup);
            return value;
        }

        private void Fill(object target, XElement markup)
        {
            var type = target.GetType();
            if (inTemplate && target is FrameworkElement templated)
                templated.DataContext = item;
            foreach (var attribute in markup.Attributes().Where(a => !a.IsNamespaceDeclaration))
            {
                var name = attribute.Name.LocalName;
                if (attribute.Name == X + "Name")
                {
                    names[attribute.Value] = target;
                    if (target is FrameworkElement named) named.Name = attribute.Value;
                }
                else if (attribute.Name.Namespace == X || name.Contains('.'))
                    continue;
                else if (type.GetEvent(name) is EventInfo handler)
                {
                    var method = root.GetType().GetMethod(attribute.Value, Handlers)
                        ?? throw new InvalidOperationException($"{root.GetType().Name} has no handler {attribute.Value}");
                    handler.AddEventHandler(target, Delegate.CreateDelegate(handler.EventHandlerType, root, method));
                }
                else if (type.GetProperty(name) is PropertyInfo property && property.CanWrite)
                    SetValue(target, property, attribute.Value);
            }
            foreach (var child in markup.Elements())
            {
                var dot = child.Name.LocalName.IndexOf('.');
                if (dot < 0)
                {
                    AddContent(target, Value(child));
                    continue;
                }
                var property = type.GetProperty(child.Name.LocalName.Substring(dot + 1));
                foreach (var element in child.Elements())
                {
                    var value = Value(element);
                    if (property == null) continue; // not modelled; named elements inside are registered all the same
                    if (property.CanWrite) property.SetValue(target, value);
                    else if (property.GetValue(target) is ResourceDictionary resources) resources[(string)element.Attribute(X + "Key")] = value;
                    else ((IList)property.GetValue(target)).Add(value);
                }
            }
        }

        private object Value(XElement markup)
        {
            if (markup.Name.LocalName != "DataTemplate") return Create(markup);
            var content = markup.Elements().Single();
            return new DataTemplate { Create = data => (FrameworkElement)new XamlLoader(root, true, data).Create(content) };
        }

        private static void AddContent(object target, object value)
        {
            switch (target)
            {
                case System.Windows.Controls.Panel panel: panel.Children.Add((UIElement)value); break;
                case System.Windows.Controls.Border border: border.Child = (UIElement)value; break;
                case System.Windows.Controls.ItemsControl items:
                    items.Items.Add(value);
                    if (value is UIElement element) element.Parent = items;
                    break;
                case System.Windows.Controls.ContentControl control: control.Content = value; break;
                case Microsoft.Phone.Shell.ApplicationBar bar: bar.Buttons.Add(value); break;
                default: throw new InvalidOperationException($"{target.GetType().Name} takes no content");
            }
        }

        private void SetValue(object target, PropertyInfo property, string text)
        {
            if (text.StartsWith("{StaticResource "))
            {
                var key = text.Substring(16).TrimEnd('}').Trim();
                var resources = ((root as FrameworkElement)?.Resources ?? Application.Current.Resources);
                // Only the root's Resources and then the app's are searched; Silverlight also
                // searches the Resources of each element that encloses the target.
                property.SetValue(target, resources.TryGetValue(key, out var found) ? found : Application.Current.Resources[key]);
            }
            else if (text.StartsWith("{Binding"))
            {
                // Outside a realised data template a Binding is left unset here; Silverlight binds
                // it against the element's DataContext wherever it stands.
                if (!inTemplate || item == null) return;
                var path = text.Substring(8).TrimEnd('}').Trim();
                if (path.StartsWith("Path=")) path = path.Substring(5);
                // The path is read as one property name of the item; Silverlight also accepts
                // dotted paths and settings such as Mode or Converter, which here become part of
                // the name.
                void Apply() => property.SetValue(target, Convert(item.GetType().GetProperty(path).GetValue(item), property.PropertyType));
                Apply();
                if (item is INotifyPropertyChanged changing)
                    changing.PropertyChanged += (sender, e) => { if (e.PropertyName == path) Apply(); };
            }
            else
                property.SetValue(target, Convert(text, property.PropertyType));
        }

        private static object Convert(object value, Type type)
        {
            if (value == null || type.IsInstanceOfType(value) || value is not string text) return value;
            type = Nullable.GetUnderlyingType(type) ?? type;
            if (type.IsEnum) return Enum.Parse(type, text);
            if (type == typeof(Uri)) return new Uri(text, UriKind.RelativeOrAbsolute);
            if (type == typeof(ImageSource)) return new BitmapImage(new Uri(text, UriKind.RelativeOrAbsolute));
            // A brush written as a colour name or #AARRGGBB text is not converted here and
            // ChangeType throws, where Silverlight's parser makes a SolidColorBrush.
            return System.Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
        }

        private static Type Resolve(XName name)
        {
            var ns = name.NamespaceName;
            var candidates = ns.StartsWith("clr-namespace:")
                ? new[] { ns.Substring(14).Split(';')[0] + "." + name.LocalName }
                : PresentationNamespaces.Select(n => n + "." + name.LocalName).ToArray();
            foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies())
                foreach (var candidate in candidates)
                    if (assembly.GetType(candidate) is Type type) return type;
            throw new InvalidOperationException("Unknown element " + name);
        }
    }
}
