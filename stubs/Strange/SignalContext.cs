// Small working replacement for StrangeIoC: the signal context (the program has one; it is the current context).
using System;
using System.Collections.Generic;
using strange.extensions.command.impl;
using strange.extensions.context.api;
using strange.extensions.mediation.impl;
using strange.extensions.signal.impl;
using UnityEngine;

namespace strange.extensions.context.impl {
    public class SignalContext {
        private static SignalContext current;
        private static readonly List<View> pending = new List<View>();

        private readonly GameObject contextView;

        public InjectionBinder injectionBinder { get; private set; }
        public CommandBinder commandBinder { get; private set; }
        public MediationBinder mediationBinder { get; private set; }

        public SignalContext(MonoBehaviour contextView) {
            this.contextView = contextView.gameObject;
            injectionBinder = new InjectionBinder();
            commandBinder = new CommandBinder(injectionBinder);
            mediationBinder = new MediationBinder(injectionBinder);
            injectionBinder.Bind(typeof(GameObject), ContextKeys.CONTEXT_VIEW).ToValue(this.contextView);
            current = this;
            mapBindings();
            // Launch: the game's StartSignal can't be named here, so the command-bound signal class named "StartSignal" is dispatched.
            Type start = commandBinder.FindSignal("StartSignal");
            if (start != null) {
                ((Signal)injectionBinder.Get(start, null)).Dispatch();
            }
            View[] waiting = pending.ToArray();
            pending.Clear();
            foreach (View view in waiting) {
                if (view != null) {
                    mediationBinder.Register(view);
                }
            }
        }

        protected virtual void mapBindings() {
        }

        public object GetContextView() {
            return contextView;
        }

        internal static void AddView(View view) {
            if (current != null) {
                current.mediationBinder.Register(view);
            } else {
                pending.Add(view);
            }
        }

        internal static void ReactTo(object signal, Type[] types, object[] values) {
            if (current != null) {
                current.commandBinder.ReactTo(signal, types, values);
            }
        }
    }
}
