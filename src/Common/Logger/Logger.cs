/*
 * A lazily created single instance that passes messages straight to UnityEngine.Debug, with Log
 * for normal output and LogError for errors.
 */
namespace Common.Logger {
    /// <summary>Writes messages to the engine's log.</summary>
    public class Logger {
        private static Logger instance;

        public static Logger GetInstance() {
            if (instance == null) {
                instance = new Logger();
            }
            return instance;
        }

        public void Log(string message) {
            UnityEngine.Debug.Log(message);
        }

        public void LogError(string message) {
            UnityEngine.Debug.LogError(message);
        }
    }
}
