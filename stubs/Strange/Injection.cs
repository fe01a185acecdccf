// Small working replacement for StrangeIoC: the [Inject] attribute, ContextKeys and the injection binder.
using System;
using System.Collections.Generic;
using System.Reflection;

[AttributeUsage(AttributeTargets.Property)]
public class Inject : Attribute {
    public object name;

    public Inject() {
    }

    public Inject(object name) {
        this.name = name;
    }
}

namespace strange.extensions.context.api {
    public enum ContextKeys {
        CONTEXT_VIEW
    }
}

namespace strange.extensions.context.impl {
    public class InjectionBinding {
        internal Type type;
        internal object value;
        internal bool hasValue;
        internal bool singleton;

        public InjectionBinding To<T>() {
            type = typeof(T);
            return this;
        }

        public InjectionBinding ToValue(object value) {
            this.value = value;
            hasValue = true;
            return this;
        }

        public InjectionBinding ToSingleton() {
            singleton = true;
            return this;
        }
    }

    public class InjectionBinder {
        private readonly Dictionary<(Type, object), InjectionBinding> bindings = new Dictionary<(Type, object), InjectionBinding>();

        public InjectionBinding Bind<T>() {
            return Bind(typeof(T), null);
        }

        internal InjectionBinding Bind(Type key, object name) {
            InjectionBinding binding = new InjectionBinding { type = key };
            bindings[(key, name)] = binding;
            return binding;
        }

        internal bool IsBound(Type key) {
            return bindings.ContainsKey((key, null));
        }

        internal object Get(Type key, object name) {
            if (!bindings.TryGetValue((key, name), out InjectionBinding binding)) {
                throw new InvalidOperationException("Inject: nothing is bound to " + key + (name == null ? "" : " named " + name));
            }
            if (binding.hasValue) {
                return binding.value;
            }
            object instance = Activator.CreateInstance(binding.type);
            if (binding.singleton) {
                binding.ToValue(instance);
            }
            InjectInto(instance, null, null);
            return instance;
        }

        // Fills the [Inject] properties: a named one from its binding, otherwise from the first given value whose
        // declared type fits (signal payloads, a mediator's view), otherwise from the binding of its type.
        internal void InjectInto(object target, Type[] types, object[] values) {
            foreach (PropertyInfo property in target.GetType().GetProperties(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)) {
                Inject inject = property.GetCustomAttribute<Inject>();
                if (inject != null) {
                    property.SetValue(target, Resolve(property.PropertyType, inject.name, types, values));
                }
            }
        }

        private object Resolve(Type type, object name, Type[] types, object[] values) {
            for (int i = 0; name == null && types != null && i < types.Length; i++) {
                if (type.IsAssignableFrom(types[i])) {
                    return values[i];
                }
            }
            return Get(type, name);
        }
    }
}
