// Stand-in for the Unity engine's runtime services: Time, Application, SceneManager, Screen, Input,
// PlayerPrefs (written through to a file in persistentDataPath), Random and Debug (standard output).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public static class Time
    {
        public static float deltaTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        public static float time { get; private set; }
        public static float unscaledTime { get; private set; }
        public static int frameCount { get; private set; }
        public static float timeScale = 1f;
        public static float fixedDeltaTime = 0.02f;

        internal static void Advance(float frameLength)
        {
            frameCount++;
            unscaledDeltaTime = frameLength;
            deltaTime = frameLength * timeScale;
            unscaledTime += unscaledDeltaTime;
            time += deltaTime;
        }

        internal static void Reset()
        {
            deltaTime = unscaledDeltaTime = time = unscaledTime = 0;
            frameCount = 0;
            timeScale = 1f;
        }
    }

    public static class Application
    {
        public static int targetFrameRate = -1;

        /// <summary>The PERSISTENT_DATA_PATH setting, or a folder in the user's local data; created on use.</summary>
        public static string persistentDataPath
        {
            get
            {
                string path = Environment.GetEnvironmentVariable("PERSISTENT_DATA_PATH");
                if (string.IsNullOrEmpty(path))
                    path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Game");
                Directory.CreateDirectory(path);
                return path;
            }
        }

        public static void LoadLevel(string name) { EngineHost.RequestLoad(EngineHost.SceneIndexOf(name)); }

        public static AsyncOperation LoadLevelAsync(string name) { return EngineHost.RequestLoadAsync(EngineHost.SceneIndexOf(name)); }

        /// <summary>
        /// Only prints the address in this stub; Unity opens it in the system browser.
        /// </summary>
        public static void OpenURL(string url) { Console.WriteLine("OpenURL: " + url); }

        public static void Quit()
        {
            Console.WriteLine("Application.Quit");
            EngineHost.QuitRequested = true;
        }
    }

    public static class Screen
    {
        /// <summary>
        /// Plain fields fixed at 1080 x 1920 in this stub, where Unity reports the real screen size
        /// through read-only properties.
        /// </summary>
        public static int width = 1080;
        public static int height = 1920;
        public static int sleepTimeout;
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
    }

    public enum KeyCode { Escape = 27 }

    public static class Input
    {
        public static bool GetKeyDown(KeyCode key) { return EngineHost.IsKeyDown(key); }
    }

    public static class PlayerPrefs
    {
        private static Dictionary<string, int> values;

        private static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt"); } }

        private static Dictionary<string, int> Values
        {
            get
            {
                if (values == null)
                {
                    values = new Dictionary<string, int>();
                    if (File.Exists(FilePath))
                    {
                        foreach (string line in File.ReadAllLines(FilePath).Where(l => l.Contains("=")))
                        {
                            int at = line.LastIndexOf('=');
                            values[line.Substring(0, at)] = int.Parse(line.Substring(at + 1));
                        }
                    }
                }
                return values;
            }
        }

        internal static void Reload() { values = null; }

        public static bool HasKey(string key) { return Values.ContainsKey(key); }

        public static int GetInt(string key)
        {
            int value;
            return Values.TryGetValue(key, out value) ? value : 0;
        }

        public static void SetInt(string key, int value)
        {
            Values[key] = value;
            // Rewrites the whole file on every set in this stub, where Unity keeps changes in
            // memory until PlayerPrefs.Save or quit.
            File.WriteAllLines(FilePath, Values.Select(p => p.Key + "=" + p.Value));
        }
    }

    public static class Random
    {
        private static System.Random rng = new System.Random();

        public static void InitState(int seed) { rng = new System.Random(seed); }

        public static int Range(int min, int max) { return max <= min ? min : rng.Next(min, max); }

        /// <summary>
        /// Never returns max here, since NextDouble stays below one, while Unity's float Range
        /// includes max.
        /// </summary>
        public static float Range(float min, float max) { return min + (float)rng.NextDouble() * (max - min); }
    }

    public static class Debug
    {
        public static void Log(object message) { Console.WriteLine(message); }

        public static void LogError(object message) { Console.WriteLine("ERROR: " + message); }

        public static void LogException(Exception exception) { Console.WriteLine("ERROR: " + exception); }
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        public static void LoadScene(int sceneBuildIndex) { EngineHost.RequestLoad(sceneBuildIndex); }

        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex) { return EngineHost.RequestLoadAsync(sceneBuildIndex); }
    }
}
