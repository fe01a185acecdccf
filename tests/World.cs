/*
 * Base for the test classes. It gives every test a reset game world and a list of every
 * notification id posted. A static constructor points the engine's data folder at one new temp
 * folder for the whole run. Each test's constructor resets the engine host, clears the framework's
 * static singletons by reflection, replaces the input layer system and then registers a recorder.
 * Dispose fails the test if any exception was captured. Tests run one at a time because they all
 * share these statics.
 */
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using Common.Notification;
using Example;
using Game;
using Game.Input;
using UnityEngine;
using strange.extensions.context.impl;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace Tests {
    /// <summary>A fresh game world for each test: the engine's scene and the framework's singletons are reset.</summary>
    public abstract class World : System.IDisposable {
        /// <summary>
        /// Ids of normal and frequent notifications in the order they were posted; tests read its
        /// last item or search it.
        /// </summary>
        protected readonly List<string> posted = new List<string>();

        static World() {
            // Made once per run, so files saved by any test go under this fresh temp folder.
            EngineHost.DataFolder = System.IO.Directory.CreateTempSubdirectory("TowerDefenceTests").FullName;
        }

        protected World() {
            EngineHost.Reset();
            // The notification system is cleared before the recorder is added, so the recorder
            // goes into a new instance with no old handlers.
            SetStatic(typeof(NotificationSystem), "instance", null);
            ResetSingletons();
            // Frequent notifications keep their handlers in a private list on a static system
            // object, and clearing it drops the recorders left by earlier tests.
            object frequent = typeof(FrequentNotifications).GetField("system", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null);
            ((IList)frequent.GetType().GetField("handlers", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(frequent)).Clear();
            // The true argument lets Activator call the non-public constructor, giving a new input
            // layer system.
            SetStatic(typeof(InputLayerSystem), "ONLY_INSTANCE", System.Activator.CreateInstance(typeof(InputLayerSystem), true));
            Recorder recorder = new Recorder(posted);
            NotificationSystem.GetInstance().AddHandler(recorder);
            // Registering with both systems records ids posted either way.
            FrequentNotifications.AddHandler(recorder);
        }

        /// <summary>A message that threw fails the test, unless the test expected it (and cleared EngineHost.Exceptions).</summary>
        public void Dispose() {
            Xunit.Assert.Empty(EngineHost.Exceptions);
        }

        /// <summary>Clears the lazily made singletons of the framework, so they are made anew.</summary>
        static void ResetSingletons() {
            SetStatic(typeof(Common.Time.TimeReferencePool), "instance", null);
            SetStatic(typeof(GameVariablesComponent), "instance", null);
            // Nulling the billing class's static event fields drops handlers that earlier tests
            // subscribed.
            foreach (string field in new[] { "onBillerReady", "onTransactionsRestored", "onPurchaseCancelled", "onPurchaseFailed", "onPurchaseCompleteEvent" }) {
                SetStatic(typeof(Unibiller), field, null);
            }
            Unibiller.Paid = false;
            // The current signal context and the static pending list are cleared together.
            SetStatic(typeof(SignalContext), "current", null);
            ((IList)typeof(SignalContext).GetField("pending", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null)).Clear();
        }

        static void SetStatic(System.Type type, string field, object value) {
            // Searches both public and non-public static fields; a misspelt name makes GetField
            // return null, and this line then throws.
            type.GetField(field, BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public).SetValue(null, value);
        }

        protected static void Run(float seconds) {
            Program.Wait(seconds);
        }

        /// <summary>Runs the action under the named culture, as on a device set to it.</summary>
        protected static void InCulture(string name, System.Action action) {
            System.Globalization.CultureInfo culture = System.Globalization.CultureInfo.CurrentCulture;
            System.Globalization.CultureInfo.CurrentCulture = new System.Globalization.CultureInfo(name);
            try {
                action();
            } finally {
                // The previous culture comes back even when the action throws, so later tests see
                // the usual culture.
                System.Globalization.CultureInfo.CurrentCulture = culture;
            }
        }

        /// <summary>What the action prints on the console.</summary>
        protected static string Printed(System.Action action) {
            System.IO.StringWriter output = new System.IO.StringWriter();
            System.IO.TextWriter console = System.Console.Out;
            System.Console.SetOut(output);
            try {
                action();
            } finally {
                // Console output is restored in finally, so an action that fails does not leave
                // the console redirected.
                System.Console.SetOut(console);
            }
            return output.ToString();
        }

        protected static void Post(string id) {
            NotificationSystem.GetInstance().Post(id);
        }

        class Recorder : NotificationHandler {
            private readonly List<string> ids;

            public Recorder(List<string> ids) {
                this.ids = ids;
            }

            public string GetNotificationHandlerId() {
                return "Recorder";
            }

            public void HandleNotification(Notification notification) {
                // Records every notification, whatever its id.
                ids.Add(notification.GetId());
            }
        }
    }
}
