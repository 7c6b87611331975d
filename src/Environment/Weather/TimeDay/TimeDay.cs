/*
 * Four times of day, listed in order starting with Morning.
 */
namespace NorsaVio.Environment.Weather.TimeDay
{
    public enum TimeDay
    {
        Morning,
        Day,
        Evening,
        Hight
    }
}
