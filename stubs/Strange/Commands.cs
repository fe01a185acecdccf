// Small working replacement for StrangeIoC: commands and the signal-to-command binder.
using System;
using System.Collections.Generic;
using strange.extensions.command.api;
using strange.extensions.context.impl;

namespace strange.extensions.command.api {
    public interface ICommand {
        void Execute();
    }
}

namespace strange.extensions.command.impl {
    public class Command : ICommand {
        public InjectionBinder injectionBinder { get; internal set; }

        /// <summary>
        /// An Execute that is not overridden does nothing here, whereas StrangeIoC's base
        /// Command.Execute throws.
        /// </summary>
        public virtual void Execute() {
        }
    }

    public class CommandBinding {
        internal Type command;
        internal bool once;
        internal bool pooled;
        internal readonly Stack<Command> pool = new Stack<Command>();

        public CommandBinding To<T>() where T : Command {
            // A second To replaces the first here, so one signal runs only one command. StrangeIoC
            // lets To be chained to run several commands.
            command = typeof(T);
            return this;
        }

        public CommandBinding Once() {
            once = true;
            return this;
        }

        public CommandBinding Pooled() {
            pooled = true;
            return this;
        }
    }

    public class CommandBinder {
        private readonly InjectionBinder injectionBinder;
        private readonly Dictionary<Type, CommandBinding> bindings = new Dictionary<Type, CommandBinding>();

        public CommandBinder(InjectionBinder injectionBinder) {
            this.injectionBinder = injectionBinder;
        }

        public CommandBinding Bind<T>() {
            if (!injectionBinder.IsBound(typeof(T))) {
                injectionBinder.Bind<T>().ToSingleton();
            }
            CommandBinding binding = new CommandBinding();
            bindings[typeof(T)] = binding;
            return binding;
        }

        internal Type FindSignal(string name) {
            foreach (Type type in bindings.Keys) {
                if (type.Name == name) {
                    return type;
                }
            }
            return null;
        }

        // Runs the command bound to the signal's class at once, with the dispatched values injected by their types.
        internal void ReactTo(object signal, Type[] types, object[] values) {
            if (!bindings.TryGetValue(signal.GetType(), out CommandBinding binding) || binding.command == null) {
                return;
            }
            if (binding.once) {
                bindings.Remove(signal.GetType());
            }
            Command command = binding.pool.Count > 0 ? binding.pool.Pop() : (Command)Activator.CreateInstance(binding.command);
            command.injectionBinder = injectionBinder;
            injectionBinder.InjectInto(command, types, values);
            command.Execute();
            if (binding.pooled) {
                binding.pool.Push(command);
            }
        }
    }
}
