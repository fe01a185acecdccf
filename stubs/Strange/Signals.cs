// Small working replacement for StrangeIoC: signals (listeners, then the command bound to the signal's class).
using System;
using strange.extensions.context.impl;

namespace strange.extensions.signal.impl {
    public class Signal {
        private Action listener;

        public void AddListener(Action callback) {
            listener += callback;
        }

        public void Dispatch() {
            listener?.Invoke();
            SignalContext.ReactTo(this, Type.EmptyTypes, new object[0]);
        }
    }

    public class Signal<T> {
        private Action<T> listener;

        public void AddListener(Action<T> callback) {
            listener += callback;
        }

        public void RemoveListener(Action<T> callback) {
            listener -= callback;
        }

        public void Dispatch(T t) {
            listener?.Invoke(t);
            SignalContext.ReactTo(this, new[] { typeof(T) }, new object[] { t });
        }
    }

    public class Signal<T, U> {
        private Action<T, U> listener;

        public void AddListener(Action<T, U> callback) {
            listener += callback;
        }

        public void Dispatch(T t, U u) {
            listener?.Invoke(t, u);
            SignalContext.ReactTo(this, new[] { typeof(T), typeof(U) }, new object[] { t, u });
        }
    }
}
