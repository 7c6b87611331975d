/*
 * Fixed hour table for the day cycle: hours 4–10 are morning, 11–15 day, 16–22 evening, and 23
 * through 3 are TimeDay.Hight. It also gives each period's start hour, length and peak hour, which
 * the color gradient and light rotation use.
 */
namespace NorsaVio.Environment.Weather.TimeDay
{
    public class TimeHandler
    {
        private const int HoursDay = 24;
        private const int StartTimeMorning = 4;
        private const int StartTimeDay = 11;
        private const int StartTimeEvening = 16;
        private const int StartTimeNight = 23;

        public TimeDay DetermineTimeDay(int currentHour)
        {
            if (currentHour >= StartTimeMorning && currentHour < StartTimeDay)
            {
                return TimeDay.Morning;
            }

            if (currentHour >= StartTimeDay && currentHour < StartTimeEvening)
            {
                return TimeDay.Day;
            }

            if (currentHour >= StartTimeEvening && currentHour < StartTimeNight)
            {
                return TimeDay.Evening;
            }

            return TimeDay.Hight;
        }

        public int GetStartTime(TimeDay timeDay)
        {
            switch (timeDay)
            {
                case TimeDay.Morning:
                    return StartTimeMorning;
                case TimeDay.Day:
                    return StartTimeDay;
                case TimeDay.Evening:
                    return StartTimeEvening;
            }

            // Hight and any other value start at 23.
            return StartTimeNight;
        }

        public int GetRangeTimeDay(TimeDay timeDay)
        {
            switch (timeDay)
            {
                case TimeDay.Morning: return 7;
                case TimeDay.Day: return 5;
                case TimeDay.Evening: return 7;
            }

            // Night spans 23, 0, 1, 2 and 3, five hours.
            return 5;
        }

        /// <summary>
        /// Returns the peak hour of the period that holds the given hour: 7 for morning, 13 for
        /// day, 19 for evening, and 1 for night, including hours 0–3.
        /// </summary>
        public int PeakTimeDay(int currentHour)
        {
            if (currentHour >= StartTimeNight)
            {
                return 1;
            }

            if (currentHour >= StartTimeEvening)
            {
                return 19;
            }

            if (currentHour >= StartTimeDay)
            {
                return 13;
            }

            if (currentHour >= StartTimeMorning)
            {
                return 7;
            }

            return 1;
        }
    }
}
