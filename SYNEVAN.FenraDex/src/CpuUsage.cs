/*
 * Samples total processor usage through one shared, read-only performance counter and serves the
 * percentage from a one-second cache, so frequent readers hit the counter at most once per second.
 */
using System;
using System.Diagnostics;
using SYNEVAN;

namespace SYNEVAN.FenraDex
{
    public static class CpuUsage
    {
        const float CACHE_TIME = 1000f;
        static object _Lock;
        static PerformanceCounter _PerformanceCounter;
        static float _DataValue = 0f;
        static DateTime _DataTime;

        /// <summary>
        /// If the counter cannot be created, the error is logged and the counter left null;
        /// CurrentValue then keeps returning 0.
        /// </summary>
        static CpuUsage()
        {
            _Lock = new object();
            try
            {
                _PerformanceCounter = new PerformanceCounter("Processor", "% Processor Time", "_Total", true);
                _PerformanceCounter.MachineName = ".";
                _DataValue = _PerformanceCounter.NextValue();
            }
            catch (Exception ex)
            {
                _PerformanceCounter = null;
                Log.Write(ex);
            }
        }

        public static float CurrentValue
        {
            get
            {
                lock (_Lock)
                {
                    if (_PerformanceCounter != null)
                    {
                        // _DataTime starts at DateTime.MinValue, so the first read always
                        // refreshes; after that a read within 1000 ms returns the cached sample.
                        if ((DateTime.UtcNow - _DataTime).TotalMilliseconds > CACHE_TIME)
                        {
                            _DataValue = _PerformanceCounter.NextValue();
                            _DataTime = DateTime.UtcNow;
                        }
                    }
                    return _DataValue;
                }
            }
        }
    }
}
