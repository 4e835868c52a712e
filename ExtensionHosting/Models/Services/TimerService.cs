using System;
using System.Timers;
using WindowsWidgets.Standard.Common.Models.Services.Interfaces;

namespace ExtensionHosting.Models.Services
{
    /// <summary>
    /// Raises OnTimerIntervalTrigger at a fixed interval, on a thread-pool thread.
    /// </summary>
    public class TimerService : ITimerService
    {
        #region Private Properties

        private Timer Timer { get; set; }

        #endregion Private Properties

        public event Action OnTimerIntervalTrigger;

        #region Public Methods

        /// <summary>
        /// Starts a repeating timer of the interval in seconds; a second call replaces the first timer.
        /// </summary>
        public void InitializeTimer(int interval)
        {
            Timer?.Dispose();
            Timer = new Timer(TimeSpan.FromSeconds(interval).TotalMilliseconds) { AutoReset = true };
            Timer.Elapsed += (sender, args) => OnTimerIntervalTrigger?.Invoke();
            Timer.Start();
        }

        #endregion Public Methods
    }
}
