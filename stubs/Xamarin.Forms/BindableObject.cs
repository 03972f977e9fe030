// Stand-in for Xamarin.Forms: bindable objects, bindings, elements, commands and the dependency service.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Windows.Input;

namespace Xamarin.Forms
{
    public enum BindingMode { Default, TwoWay, OneWay, OneWayToSource, OneTime }

    public enum DependencyFetchTarget { GlobalInstance, NewInstance }

    public sealed class BindableProperty
    {
        static readonly Dictionary<string, BindableProperty> s_all = new Dictionary<string, BindableProperty>();

        public string PropertyName { get; private set; }
        public object DefaultValue { get; private set; }
        public BindingMode DefaultBindingMode { get; private set; }

        public static BindableProperty Create(string propertyName, Type returnType, Type declaringType, object defaultValue = null,
            BindingMode defaultBindingMode = BindingMode.OneWay)
        {
            var property = new BindableProperty { PropertyName = propertyName, DefaultValue = defaultValue, DefaultBindingMode = defaultBindingMode };
            s_all[declaringType.FullName + "." + propertyName] = property;
            return property;
        }

        internal static BindableProperty Find(Type type, string name)
        {
            for (; type != null; type = type.BaseType)
            {
                BindableProperty property;
                if (s_all.TryGetValue(type.FullName + "." + name, out property))
                    return property;
            }
            return null;
        }
    }

    public abstract class BindingBase
    {
        public BindingMode Mode { get; set; }
        public string StringFormat { get; set; }
    }

    public sealed class Binding : BindingBase
    {
        public string Path { get; set; }

        internal object Evaluate(object source)
        {
            if (source == null || string.IsNullOrEmpty(Path) || Path == ".")
                return source;
            // Only a single property name, or "." or an empty path for the source itself, is
            // resolved in this stub; Xamarin.Forms also follows dotted paths and indexers.
            return source.GetType().GetProperty(Path)?.GetValue(source);
        }
    }

    sealed class BindingExpression
    {
        readonly BindableObject m_target;
        readonly PropertyInfo m_property;
        readonly Binding m_binding;
        object m_source;
        bool m_applying;

        public string Property { get { return m_property.Name; } }

        public BindingExpression(BindableObject target, string property, Binding binding)
        {
            m_target = target;
            m_property = target.GetType().GetProperty(property);
            m_binding = binding;
        }

        public void Attach(object source)
        {
            if (m_source is INotifyPropertyChanged old)
                old.PropertyChanged -= OnSourceChanged;
            m_source = source;
            if (source is INotifyPropertyChanged now)
                now.PropertyChanged += OnSourceChanged;
            Apply();
        }

        void OnSourceChanged(object sender, PropertyChangedEventArgs e)
        {
            if (string.IsNullOrEmpty(e.PropertyName) || e.PropertyName == m_binding.Path)
                Apply();
        }

        void Apply()
        {
            if (m_source == null)
                return;
            var value = m_binding.Evaluate(m_source);
            if (m_binding.StringFormat != null)
                value = string.Format(m_binding.StringFormat, value);
            m_applying = true;
            m_property.SetValue(m_target, XamlConvert.ToType(value, m_property.PropertyType));
            m_applying = false;
        }

        public void PushBack()
        {
            var mode = m_binding.Mode;
            if (mode == BindingMode.Default)
                mode = BindableProperty.Find(m_target.GetType(), Property)?.DefaultBindingMode ?? BindingMode.OneWay;
            var sourceProperty = m_source?.GetType().GetProperty(m_binding.Path ?? ".");
            // Only TwoWay writes back to the source in this stub; Xamarin.Forms also writes back
            // for OneWayToSource.
            if (mode != BindingMode.TwoWay || m_applying || sourceProperty == null)
                return;
            sourceProperty.SetValue(m_source, XamlConvert.ToType(m_property.GetValue(m_target), sourceProperty.PropertyType));
        }
    }

    public class BindableObject : INotifyPropertyChanged
    {
        readonly Dictionary<string, object> m_values = new Dictionary<string, object>();
        readonly List<BindingExpression> m_bindings = new List<BindingExpression>();
        object m_context;
        bool m_contextSet;

        public event PropertyChangedEventHandler PropertyChanged;

        public object BindingContext
        {
            get { return m_context; }
            set
            {
                m_contextSet = value != null;
                SetContext(value);
            }
        }

        public object GetValue(BindableProperty property)
        {
            object value;
            // Values are keyed by property name here rather than by the BindableProperty object as
            // in Xamarin.Forms, so two properties with the same name share one slot.
            return m_values.TryGetValue(property.PropertyName, out value) ? value : property.DefaultValue;
        }

        public void SetValue(BindableProperty property, object value)
        {
            SetValue(property.PropertyName, value);
        }

        internal T Get<T>(T defaultValue = default(T), [CallerMemberName] string name = null)
        {
            object value;
            return m_values.TryGetValue(name, out value) ? (T)value : defaultValue;
        }

        internal bool Set<T>(T value, [CallerMemberName] string name = null)
        {
            return SetValue(name, value);
        }

        internal bool SetValue(string name, object value)
        {
            object old;
            if (m_values.TryGetValue(name, out old) ? Equals(old, value) : value == null)
                return false;
            m_values[name] = value;
            Device.Invalidate();
            OnPropertyChanged(name);
            return true;
        }

        internal void SetBinding(string property, Binding binding)
        {
            var expression = new BindingExpression(this, property, binding);
            m_bindings.Add(expression);
            expression.Attach(m_context);
        }

        internal void SetInheritedContext(object context)
        {
            if (!m_contextSet)
                SetContext(context);
        }

        void SetContext(object context)
        {
            if (ReferenceEquals(context, m_context))
                return;
            m_context = context;
            foreach (var binding in m_bindings)
                binding.Attach(context);
            OnBindingContextChanged();
        }

        protected virtual void OnBindingContextChanged()
        {
        }

        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
            foreach (var binding in m_bindings.Where(b => b.Property == propertyName).ToList())
                binding.PushBack();
        }
    }

    public class Element : BindableObject
    {
        readonly Dictionary<string, object> m_names = new Dictionary<string, object>();

        public Element Parent { get; internal set; }
        internal string XName { get; set; }

        internal virtual IEnumerable<Element> LogicalChildren
        {
            get { return Enumerable.Empty<Element>(); }
        }

        public T FindByName<T>(string name) where T : class
        {
            object value;
            return m_names.TryGetValue(name, out value) ? value as T : null;
        }

        internal void RegisterName(string name, object value)
        {
            m_names[name] = value;
        }

        internal void Adopt(Element child)
        {
            if (child == null)
                return;
            child.Parent = this;
            child.SetInheritedContext(BindingContext);
            Device.Invalidate();
        }

        protected override void OnBindingContextChanged()
        {
            foreach (var child in LogicalChildren.ToList())
                child.SetInheritedContext(BindingContext);
        }
    }

    public class ElementCollection<T> : Collection<T> where T : Element
    {
        readonly Element m_owner;

        internal ElementCollection(Element owner)
        {
            m_owner = owner;
        }

        protected override void InsertItem(int index, T item)
        {
            base.InsertItem(index, item);
            m_owner.Adopt(item);
        }

        protected override void RemoveItem(int index)
        {
            this[index].Parent = null;
            base.RemoveItem(index);
            Device.Invalidate();
        }

        protected override void ClearItems()
        {
            foreach (var item in this)
                item.Parent = null;
            base.ClearItems();
            Device.Invalidate();
        }
    }

    public sealed class Command : ICommand
    {
        readonly Action<object> m_execute;

        public event EventHandler CanExecuteChanged;

        public Command(Action execute) : this(parameter => execute())
        {
        }

        public Command(Action<object> execute)
        {
            m_execute = execute;
        }

        /// <summary>
        /// This stub takes no canExecute delegate and never raises CanExecuteChanged, so CanExecute
        /// always gives true; Xamarin.Forms accepts such a delegate and raises the event through
        /// ChangeCanExecute.
        /// </summary>
        public bool CanExecute(object parameter)
        {
            return true;
        }

        public void Execute(object parameter)
        {
            m_execute(parameter);
        }
    }

    public static class DependencyService
    {
        static readonly Dictionary<Type, Type> s_types = new Dictionary<Type, Type>();
        static readonly Dictionary<Type, object> s_instances = new Dictionary<Type, object>();

        public static void Register<TInterface, TImpl>() where TInterface : class where TImpl : class, TInterface, new()
        {
            s_types[typeof(TInterface)] = typeof(TImpl);
            s_instances.Remove(typeof(TInterface));
        }

        public static T Get<T>(DependencyFetchTarget fetchTarget = DependencyFetchTarget.GlobalInstance) where T : class
        {
            Type type;
            if (!s_types.TryGetValue(typeof(T), out type))
                return null;
            object instance;
            // NewInstance replaces the cached global instance in this stub, whereas Xamarin.Forms
            // returns a fresh object and leaves the global one untouched.
            if (fetchTarget == DependencyFetchTarget.NewInstance || !s_instances.TryGetValue(typeof(T), out instance))
                s_instances[typeof(T)] = instance = Activator.CreateInstance(type);
            return (T)instance;
        }
    }
}
