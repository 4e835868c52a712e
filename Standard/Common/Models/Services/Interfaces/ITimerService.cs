using System;

namespace WindowsWidgets.Standard.Common.Models.Services.Interfaces
{
    /// <summary>
    /// Raises an event at a fixed interval.
    /// </summary>
    public interface ITimerService
    {
        event Action OnTimerIntervalTrigger;

        /// <summary>
        /// Starts the timer; the interval is in seconds.
        /// </summary>
        void InitializeTimer(int interval);
    }
}
