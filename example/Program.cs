using System;
using System.Globalization;
using BehaviorDesigner.Runtime;
using Common.Notification;
using Game;
using Game.Input;
using UnityEngine;

namespace Example {
    /// <summary>
    /// The start: builds the game's scenes in code, runs the frame loop, and takes the player's input as lines
    /// on standard input: "tap X Y", "key NAME", "wait SECONDS", "post ID [KEY=VALUE ...]", "drag X1 Y1 X2 Y2",
    /// "wheel AMOUNT", "screen W H [fullscreen]", "camera NAME", "open SCENE", "type LABEL=TEXT", "toggle LABEL",
    /// "press LABEL", "task NAME [FIELD=VALUE ...]", "quit" (README.md says what each does).
    /// Each notification posted on the global or the frequent channel is printed as one line.
    /// </summary>
    public static class Program {
        public const float FRAME_TIME = 1 / 30f;

        /// <summary>
        /// What only play (a won level deposits shards), payment (the billing plug-in's callback, an honoured purchase)
        /// or the shop's own checks (a confirmed purchase) grant.
        /// </summary>
        static readonly string[] GRANTED = { "DepositSoftCurrency", "RequestHonorPurchase", "StandardInAppPurchaseSuccessful", "DoPurchase" };

        public static void Main() {
            NotificationSystem.GetInstance().AddHandler(new NotificationPrinter("global"));
            FrequentNotifications.AddHandler(new NotificationPrinter("frequent"));
            SceneBuilder scene = new SceneBuilder();
            TitleScene.Build(scene);
            CombatScene.Level(scene);
            ScreensScene.Build(scene);
            ScreensScene.Level(scene);
            ToolsScene.Build(scene);
            ShopScene.Build(scene);
            LevelScene.Build(scene);
            ControlsScene.Build(scene);
            ScreensScene.Controls(scene);
            scene.Load();
            // The first frame runs Start before any input reaches the game.
            EngineHost.Frame(FRAME_TIME);

            string line;
            while (!EngineHost.QuitRequested && (line = Console.ReadLine()) != null) {
                Run(line.Trim());
            }
        }

        public static void Run(string command) {
            string[] words = command.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0) {
                return;
            }
            switch (words[0]) {
                case "wait":
                    Wait(Number(words[1]));
                    break;
                case "tap":
                    EngineHost.SetMouse(Number(words[1]), Number(words[2]), true);
                    EngineHost.Frame(FRAME_TIME);
                    EngineHost.SetMouse(Number(words[1]), Number(words[2]), false);
                    EngineHost.Frame(FRAME_TIME);
                    break;
                case "key":
                    EngineHost.PressKey(Enum.Parse<KeyCode>(words[1]));
                    EngineHost.Frame(FRAME_TIME);
                    break;
                case "post":
                    if (Array.IndexOf(GRANTED, words[1]) >= 0) {
                        Console.WriteLine("refused: no scene button posts " + words[1] + " (shards come from won levels and paid purchases, items from confirmed ones)");
                        break;
                    }
                    AwaitInputUnlocked();
                    NotificationInstance notification = NotificationSystem.GetInstance().Start(words[1]);
                    for (int i = 2; i < words.Length; ++i) {
                        string[] pair = words[i].Split('=', 2);
                        notification.AddParameter(pair[0], Value(pair[1]));
                    }
                    EngineHost.Call(() => NotificationSystem.GetInstance().Post(notification));
                    break;
                case "drag":
                    Drag(words);
                    break;
                case "wheel":
                    EngineHost.SetAxis("Mouse ScrollWheel", Number(words[1]));
                    EngineHost.Frame(FRAME_TIME);
                    break;
                case "screen":
                    ChangeScreen(words);
                    break;
                case "camera":
                    PrintCamera(words[1]);
                    break;
                case "open":
                    ToolsScene.Open(words[1]);
                    break;
                case "type":
                    string[] typed = string.Join(" ", words, 1, words.Length - 1).Split('=', 2);
                    EngineHost.TypeText(typed[0].TrimEnd(), typed[1]);
                    EngineHost.Frame(FRAME_TIME);
                    break;
                case "toggle":
                    EngineHost.Tick(string.Join(" ", words, 1, words.Length - 1));
                    EngineHost.Frame(FRAME_TIME);
                    break;
                case "press":
                    EngineHost.PressButton(string.Join(" ", words, 1, words.Length - 1));
                    EngineHost.Frame(FRAME_TIME);
                    break;
                case "task":
                    RunTask(words);
                    break;
                case "quit":
                    Application.Quit();
                    break;
                default:
                    Console.WriteLine("unknown command: " + command);
                    break;
            }
        }

        public static void Wait(float seconds) {
            for (float t = 0; t < seconds - FRAME_TIME / 2 && !EngineHost.QuitRequested; t += FRAME_TIME) {
                EngineHost.Frame(FRAME_TIME);
            }
        }

        /// <summary>
        /// A scene button takes no press while the game locks its input (the title's and the shop's fades), so a post
        /// waits for the lock to lift, ten seconds at most.
        /// </summary>
        static void AwaitInputUnlocked() {
            InputLayerStack stack = UnityEngine.Object.FindObjectOfType<InputLayerStack>();
            for (int i = 0; i < 300 && stack != null && stack.Top()?.name == "LockInputLayer" && !EngineHost.QuitRequested; ++i) {
                EngineHost.Frame(FRAME_TIME);
            }
        }

        /// <summary>A drag: pressed at the first point, moved to the second and held there a frame, then released.</summary>
        static void Drag(string[] words) {
            EngineHost.SetMouse(Number(words[1]), Number(words[2]), true);
            EngineHost.Frame(FRAME_TIME);
            EngineHost.SetMouse(Number(words[3]), Number(words[4]), true);
            EngineHost.Frames(2, FRAME_TIME);
            EngineHost.SetMouse(Number(words[3]), Number(words[4]), false);
            EngineHost.Frame(FRAME_TIME);
        }

        /// <summary>"screen WIDTH HEIGHT [fullscreen]": the window's new size, fullscreen or not.</summary>
        static void ChangeScreen(string[] words) {
            EngineHost.SetScreen((int)Number(words[1]), (int)Number(words[2]));
            Screen.fullScreen = words.Length > 3 && words[3] == "fullscreen";
            EngineHost.Frame(FRAME_TIME);
        }

        static void PrintCamera(string name) {
            Camera camera = GameObject.Find(name).GetComponent<Camera>();
            Vector3 p = camera.transform.position;
            Rect r = camera.rect;
            Console.WriteLine(FormattableString.Invariant(
                $"camera {name} at {p.x:0.###} {p.y:0.###} size {camera.orthographicSize:0.###} rect {r.x:0.###} {r.y:0.###} {r.width:0.###} {r.height:0.###}"));
        }

        /// <summary>"task NAME [FIELD=VALUE ...]": a tree of the named task, its fields bound to variables of these values.</summary>
        static void RunTask(string[] words) {
            BehaviorTree tree = new GameObject(words[1]).AddComponent<BehaviorTree>();
            tree.task = (BehaviorDesigner.Runtime.Tasks.Task)Activator.CreateInstance(typeof(BdSelectLevel).Assembly.GetType("Game." + words[1], true));
            for (int i = 2; i < words.Length; ++i) {
                string[] pair = words[i].Split('=', 2);
                tree.SetVariableValue(pair[0], Value(pair[1]));
            }
            EngineHost.Frame(FRAME_TIME);
        }

        static float Number(string text) {
            return float.Parse(text, CultureInfo.InvariantCulture);
        }

        static object Value(string text) {
            if (int.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out int i)) {
                return i;
            }
            if (float.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out float f)) {
                return f;
            }
            if (bool.TryParse(text, out bool b)) {
                return b;
            }
            return text;
        }

        class NotificationPrinter : NotificationHandler {
            private readonly string channel;

            public NotificationPrinter(string channel) {
                this.channel = channel;
            }

            public string GetNotificationHandlerId() {
                return "NotificationPrinter";
            }

            public void HandleNotification(Notification notification) {
                Console.WriteLine(channel + " " + notification.GetId());
            }
        }
    }
}
