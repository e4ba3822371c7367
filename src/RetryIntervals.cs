/*
 * Turns a comma-separated retry-interval setting into retry delays in minutes, and caches the
 * result until the setting changes. CalculateRetryIntervals parses entries such as "2h" through
 * GetUnit. GetIntervalInMinutesPerRetry then looks up a retry count, extending past the last delay
 * by a fixed step once the list runs out.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using daldaTia.Utilities;
using pelveVioEMMCommon;

namespace teldeRa
{
    public static class RetryIntervals
    {
        static private string
            sRetryIntervalConfig = string.Empty;

        /// <summary>
        /// Replaced on the first call to GetIntervalInMinutesPerRetry, because the cached setting
        /// starts empty.
        /// </summary>
        static private int[]
            m_arrnRetryIntervalsInMinutes = { 30, 120, 1440 }; // default 30 mininutes, 2 hour, 1 day

        static private int m_nlastRetryInterval = 1440; // default 1 day


        /// <summary>
        /// Get next trial time base on the retry count.
        /// </summary>
        /// <param name="nRetryCount"></param>
        /// <returns>Interval in minutes</returns>
        public static int GetIntervalInMinutesPerRetry(int nRetryCount)
        {
            // An empty setting never fills the cache, so it is re-parsed on every call. An empty
            // string parses to [0] with a 1440-minute step, giving retry n a delay of n * 1440.
            if (string.IsNullOrEmpty(sRetryIntervalConfig)
                || sRetryIntervalConfig != ConfigFileReader.RetryIntervals)
            {
                sRetryIntervalConfig = ConfigFileReader.RetryIntervals;

                m_arrnRetryIntervalsInMinutes =
                    CalculateRetryIntervals(sRetryIntervalConfig, out m_nlastRetryInterval);
            }

            // Counts inside the array index it directly; beyond it, each extra retry adds one
            // step. With [0,30,150,1590] and a step of 1440, count 5 gives 1590 + (5 - 4 + 1) *
            // 1440 = 4470. The count must be zero or more.
            if (nRetryCount < m_arrnRetryIntervalsInMinutes.Length)
            {
                return m_arrnRetryIntervalsInMinutes[nRetryCount];
            }
            else
            {
                return m_arrnRetryIntervalsInMinutes[m_arrnRetryIntervalsInMinutes.Length - 1] +
                    (nRetryCount - m_arrnRetryIntervalsInMinutes.Length + 1) * m_nlastRetryInterval;
            }
        }


        /// <summary>
        /// For exmample, for a config setting of 30m,2h,1d the retry intervals in Minutes will be 
        /// 0,30,150,1590
        /// lastRetryInterval will be 1 day in minutes.
        /// </summary>
        /// <param name="sConfigSetting"></param>
        /// <param name="lastRetryInterval"></param>
        /// <returns></returns>
        static private int[] CalculateRetryIntervals(string sConfigSetting,
            out int lastRetryInterval)
        {
            List<int>
                arrRetryIntervalsInMinutes = new List<int>();

            string[]
                sRetryAttributes = sConfigSetting.Split(new char[] { ',' });

            int
                nSumIntervalInMinutes = 0;

            lastRetryInterval = 24 * 60; // default to 1 day;

            // start with run once immediately
            arrRetryIntervalsInMinutes.Add(0);

            foreach (string sEachInterval in sRetryAttributes)
            {
                var sInterval = sEachInterval.Trim();
                if (string.IsNullOrEmpty(sInterval))
                    continue;

                // The unit is the last character and the number is everything before it, so "90m"
                // yields 90 and "m". Units are case-sensitive, and a non-integer such as "1.5h", a
                // one-character entry or an unknown unit is skipped silently.
                string
                    sUnit = sInterval.Substring(sInterval.Length - 1, 1).Trim();

                int nValue;
                
                if (int.TryParse(sInterval.Substring(0, sInterval.Length - 1).Trim(), out nValue))
                {
                    int nUnitInMinutes = GetUnit(sUnit);
                    if (nUnitInMinutes > 0)
                    {
                        int nValueInMinutes = nValue * nUnitInMinutes;

                        nSumIntervalInMinutes += nValueInMinutes;

                        // The step becomes the length of the last accepted entry, not the running
                        // sum; if no entry is accepted it stays one day.
                        lastRetryInterval = nValueInMinutes;

                        //  intervals are accumulative
                        arrRetryIntervalsInMinutes.Add(nSumIntervalInMinutes);
                    }
                }
            }

            return arrRetryIntervalsInMinutes.ToArray();
        }

        private static int GetUnit(string sUnit)
        {
            switch (sUnit)
            {
                case "m":
                    return 1;
                case "h":
                    return 60;
                case "d":
                    return 24 * 60;
                case "w":
                    return 7 * 24 * 60;
                default:
                    return 0;
            }
        }
    }
}
