/*
 * Keeps the game clock tied to the system clock while enabled. The constructor reads the settings,
 * sets the reference time and registers the tick and key handlers. Each tick either copies the
 * system hour, minute and second into the game clock, or, at other speeds, pauses the game clock
 * and steps it forward one second for each interval passed since the reference time. F7 toggles
 * syncing and resets that reference.
 */
using System;
using System.Windows.Forms;
using GTA;
using GTA.Native;
using GTA.UI;

namespace RealTimeClock
{
    public class MainScript : Script
    {
        private ScriptSettings config;
        /// <summary>
        /// Reference time for the custom-speed path; it only moves forward by whole intervals.
        /// </summary>
        private DateTime lastClockUpdate;
        private bool isEnabled = true;
        private double secondsPerGameMinute = 60.0; // Default: 60 seconds (realtime)

        public MainScript()
        {
            LoadConfig();
            lastClockUpdate = DateTime.Now;
            
            // Hook up the handlers for time sync and the toggle key
            Tick += OnTick;
            KeyDown += OnKeyDown;
        }

        private void LoadConfig()
        {
            config = ScriptSettings.Load("scripts\\RealTimeClock.ini");
            
            isEnabled = config.GetValue<bool>("SETTINGS", "Enabled", true);
            secondsPerGameMinute = config.GetValue<double>("SETTINGS", "SecondsPerGameMinute", 60.0);
            
            // Save config in case it didn't exist
            config.Save();
        }

        private void OnTick(object sender, EventArgs e)
        {
            if (!isEnabled) return;

            DateTime systemTime = DateTime.Now;
            
            // A setting within 0.1 of 60 counts as real time, so 60.05 still syncs directly.
            if (Math.Abs(secondsPerGameMinute - 60.0) < 0.1) 
            {
                // Direct sync if speed is 1x realtime
                Function.Call(Hash.SET_CLOCK_TIME, systemTime.Hour, systemTime.Minute, systemTime.Second);
            }
            else
            {
                // Custom speed logic
                Function.Call(Hash.PAUSE_CLOCK, true);
                // Example: a setting of 30 gives an interval of 0.5 s, so 1.3 s elapsed yields due
                // = 2, and the reference then moves 1.0 s, keeping 0.3 s for later ticks.
                int due = (int)((systemTime - lastClockUpdate).TotalSeconds / (secondsPerGameMinute / 60.0));
                for (int i = 0; i < due; i++)
                {
                    // Add one game second
                    int h = Function.Call<int>(Hash.GET_CLOCK_HOURS);
                    int m = Function.Call<int>(Hash.GET_CLOCK_MINUTES);
                    int s = Function.Call<int>(Hash.GET_CLOCK_SECONDS) + 1;

                    // Carries roll over, so 23:59:59 becomes 0:00:00.
                    if (s >= 60)
                    {
                        s = 0;
                        m++;
                        if (m >= 60)
                        {
                            m = 0;
                            h = (h + 1) % 24;
                        }
                    }

                    Function.Call(Hash.SET_CLOCK_TIME, h, m, s);
                }
                // Move on by the intervals used, so the overshoot is kept
                lastClockUpdate = lastClockUpdate.AddTicks((long)(due * secondsPerGameMinute / 60.0 * TimeSpan.TicksPerSecond));
            }
        }

        private void OnKeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.F7)
            {
                isEnabled = !isEnabled;
                // Resetting the reference stops re-enabling from catching up the time spent
                // disabled, and unpausing lets the game's own clock run meanwhile.
                lastClockUpdate = DateTime.Now;
                Function.Call(Hash.PAUSE_CLOCK, false);
                string status = isEnabled ? "Enabled" : "Disabled";
                Notification.PostTicker($"Real Time Clock: {status}", true, true);
            }
        }
    }
}
