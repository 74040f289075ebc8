// Stand-in for the game and its script host: the members the script calls, a clock and a host.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using GTA.Native;

namespace GTA
{
    /// <summary>
    /// Imitates the script host: Host loads each concrete Script subclass from args[0], forwards
    /// console keys as KeyDown, advances Function.Clock, then raises Tick every frame.
    /// </summary>
    public abstract class Script
    {
        public event EventHandler Tick;
        public event KeyEventHandler KeyDown;

        public void RaiseTick() => Tick?.Invoke(this, EventArgs.Empty);

        public void RaiseKeyDown(Keys key) => KeyDown?.Invoke(this, new KeyEventArgs(key));
    }

    public class ScriptSettings
    {
        private string path;
        private readonly Dictionary<(string, string), string> values = new Dictionary<(string, string), string>();

        public static ScriptSettings Load(string path)
        {
            var settings = new ScriptSettings { path = path.Replace('\\', Path.DirectorySeparatorChar) };
            string section = "";
            foreach (string line in File.Exists(settings.path) ? File.ReadAllLines(settings.path) : new string[0])
            {
                string[] pair = line.Split(new[] { '=' }, 2);
                if (line.StartsWith("[")) section = line.Trim().Trim('[', ']');
                else if (pair.Length == 2) settings.values[(section, pair[0].Trim())] = pair[1].Trim();
            }
            return settings;
        }

        public T GetValue<T>(string section, string name, T defaultValue)
        {
            try
            {
                return (T)Convert.ChangeType(values[(section, name)], typeof(T), CultureInfo.InvariantCulture);
            }
            catch
            {
                values[(section, name)] = Convert.ToString(defaultValue, CultureInfo.InvariantCulture);
                return defaultValue;
            }
        }

        public void Save()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(path)));
            File.WriteAllLines(path, values.GroupBy(v => v.Key.Item1).SelectMany(g => g.Select(v => $"{v.Key.Item2}={v.Value}").Prepend($"[{g.Key}]")));
        }
    }

    internal static class Host
    {
        private static void Main(string[] args)
        {
            var scripts = Assembly.LoadFrom(args[0]).GetTypes().Where(type => type.IsSubclassOf(typeof(Script)) && !type.IsAbstract)
                .Select(type => (Script)Activator.CreateInstance(type)).ToList();
            for (int frame = 1; ; frame++)
            {
                while (Console.KeyAvailable)
                {
                    var key = (Keys)Console.ReadKey(true).Key;
                    scripts.ForEach(script => script.RaiseKeyDown(key));
                }
                Function.RunClock();
                scripts.ForEach(script => script.RaiseTick());
                if (frame % 60 == 0) Console.WriteLine(Function.Clock.ToString(@"hh\:mm\:ss"));
                Thread.Sleep(16);
            }
        }
    }
}

namespace GTA.Native
{
    public enum Hash { SET_CLOCK_TIME, GET_CLOCK_HOURS, GET_CLOCK_MINUTES, GET_CLOCK_SECONDS, PAUSE_CLOCK }

    public static class Function
    {
        // The game clock: it runs a second a frame unless paused
        public static TimeSpan Clock;
        private static bool paused;

        public static TimeSpan RunClock() => Clock += TimeSpan.FromSeconds(paused ? 0 : 1);

        /// <summary>
        /// Any hash but SET_CLOCK_TIME is treated as PAUSE_CLOCK, reading a bool from arguments[0].
        /// </summary>
        public static void Call(Hash hash, params object[] arguments)
        {
            if (hash == Hash.SET_CLOCK_TIME) Clock = new TimeSpan((int)arguments[0], (int)arguments[1], (int)arguments[2]);
            else paused = (bool)arguments[0];
        }

        public static T Call<T>(Hash hash) => (T)(object)new[] { Clock.Hours, Clock.Minutes, Clock.Seconds }[hash - Hash.GET_CLOCK_HOURS];
    }
}

namespace GTA.UI
{
    public static class Notification
    {
        /// <summary>
        /// Only prints the message; both flags are ignored, unlike the game, which posts it to the
        /// on-screen feed.
        /// </summary>
        public static void PostTicker(string message, bool isImportant, bool cacheMessage) => Console.WriteLine(message);
    }
}
