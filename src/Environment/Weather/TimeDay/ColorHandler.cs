/*
 * Turns the time of day and hour into the world light color. Night is black, day is the day color,
 * and morning and evening blend through a middle color using hour spans from TimeHandler.
 * ChangeColor stores the period and hour in fields that CalculateGradient then reads, so the
 * gradient is valid only when called from ChangeColor.
 */
using UnityEngine;

namespace NorsaVio.Environment.Weather.TimeDay
{
    public class ColorHandler
    {
        private readonly Color _colorMorning;
        private readonly Color _colorDay;
        private readonly Color _colorEvening;
        private readonly Color _colorNight;
        private TimeHandler _timeHandler;
        private TimeDay _currentTimeDay;
        private int _currentHour;

        public ColorHandler(TimeHandler timeHandler)
        {
            _colorNight = Color.black;
            ColorUtility.TryParseHtmlString("#935400", out _colorMorning); //935400
            ColorUtility.TryParseHtmlString("#CCC3A9", out _colorDay); //CCC3A9
            ColorUtility.TryParseHtmlString("#935400", out _colorEvening); //935400
            _timeHandler = timeHandler;
        }

        public Color ChangeColor(TimeDay timeDay, int currentHour)
        {
            _currentTimeDay = timeDay;
            _currentHour = currentHour;
            var currentColor = _colorDay;
            switch (_currentTimeDay)
            {
                case TimeDay.Hight:
                    currentColor = _colorNight;
                    break;
                case TimeDay.Morning:
                    currentColor = CalculateGradient(_colorNight, _colorMorning, _colorDay);
                    break;
                case TimeDay.Evening:
                    currentColor = CalculateGradient(_colorDay, _colorEvening, _colorNight);
                    break;
            }

            return currentColor;
        }

        private Color CalculateGradient(Color originalColor, Color intermediateColor, Color finalColor)
        {
            Color fromColor;
            Color toColor;
            var startTime = _timeHandler.GetStartTime(_currentTimeDay);
            float currentProcessHour = _currentHour - startTime;
            float processHour = _timeHandler.PeakTimeDay(_currentHour) - startTime;

            // Up to the peak hour, the blend runs from the first color to the middle one; morning
            // hour 5 gives 1/3 toward it, and hour 7 reaches it.
            if (currentProcessHour <= processHour)
            {
                fromColor = originalColor;
                toColor = intermediateColor;
            }
            else
            {
                // After the peak, the span shrinks by one and the hour shifts back by range minus
                // that span. Morning hour 8 gives -1/2 and hour 9 gives 0, which Color.Lerp clamps
                // to the middle color; hour 10 gives 1/2 toward the day color.
                processHour--;
                currentProcessHour -= _timeHandler.GetRangeTimeDay(_currentTimeDay) - processHour;
                fromColor = intermediateColor;
                toColor = finalColor;
            }

            return Color.Lerp(fromColor, toColor, currentProcessHour / processHour);
        }
    }
}
