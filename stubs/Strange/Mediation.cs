// Small working replacement for StrangeIoC: views, mediators and the view-to-mediator binder.
using System;
using System.Collections.Generic;
using strange.extensions.context.impl;
using UnityEngine;

namespace strange.extensions.mediation.impl {
    public class View : MonoBehaviour {
        // Registers in Start, since many views declare their own private Awake.
        protected virtual void Start() {
            SignalContext.AddView(this);
        }
    }

    public class Mediator : MonoBehaviour {
        public virtual void OnRegister() {
        }

        public virtual void OnRemove() {
        }

        // The mediator sits on its view's object, so it goes when the view does.
        private void OnDestroy() {
            OnRemove();
        }
    }

    public class MediationBinding {
        private readonly Dictionary<Type, Type> mediators;
        private readonly Type view;

        internal MediationBinding(Dictionary<Type, Type> mediators, Type view) {
            this.mediators = mediators;
            this.view = view;
        }

        public MediationBinding To<T>() where T : Mediator {
            // A second To replaces the mediator for this view here, unlike StrangeIoC, where
            // chained To calls attach several mediators.
            mediators[view] = typeof(T);
            return this;
        }
    }

    public class MediationBinder {
        private readonly InjectionBinder injectionBinder;
        private readonly Dictionary<Type, Type> mediators = new Dictionary<Type, Type>();

        public MediationBinder(InjectionBinder injectionBinder) {
            this.injectionBinder = injectionBinder;
        }

        public MediationBinding Bind<T>() where T : View {
            return new MediationBinding(mediators, typeof(T));
        }

        internal void Register(View view) {
            injectionBinder.InjectInto(view, null, null);
            if (!mediators.TryGetValue(view.GetType(), out Type type)) {
                return;
            }
            Mediator mediator = (Mediator)view.gameObject.AddComponent(type);
            injectionBinder.InjectInto(mediator, new[] { view.GetType() }, new object[] { view });
            mediator.OnRegister();
        }
    }
}
