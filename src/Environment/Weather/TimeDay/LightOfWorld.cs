/*
 * Sets a light's color and rotation from the current hour at UTC+3. Start reads the Date header of
 * a web response, converts it and applies that hour, and Update then advances the hour once every
 * 3600 seconds. Every change is gated on _loadSuccess, so the light stays as it is if the request
 * fails.
 */
using UnityEngine;
using UnityEngine.Networking;

namespace NorsaVio.Environment.Weather.TimeDay
{
    [RequireComponent(typeof(Light))]
    public class LightOfWorld : MonoBehaviour
    {
        private const string WebServiceUrl = "http://www.google.com";
        private const int MskUTC = 3;
        private const float SecondsInHour = 3600;
        private const float SecondsInMinute = 60;
        private const float MinutesInHour = 60;
        private Light _light;
        private TimeHandler _timeHandler;
        private ColorHandler _colorHandler;
        private bool _loadSuccess;
        public TimeDay _timeDay;
        public int _currentHour;
        private float _lightChangeTime;

        private void Awake()
        {
            _light = GetComponent<Light>();
            _timeHandler = new TimeHandler();
            _colorHandler = new ColorHandler(_timeHandler);
        }

        private void Start()
        {
            StartCoroutine(TryLoadServiceDateTime());
        }

        private System.Collections.IEnumerator TryLoadServiceDateTime()
        {
            using var webRequest = UnityWebRequest.Get(WebServiceUrl);
            yield return webRequest.SendWebRequest();
            if (webRequest.isHttpError || webRequest.isNetworkError)
            {
                Debug.LogWarning(WebServiceUrl + " service not responding.");
                yield break;
            }

            var dateServerResponse = webRequest.GetResponseHeaders()["Date"];
            // A parse failure is only logged; the lines below still run with the default value
            // TryParse leaves.
            if (!System.DateTime.TryParse(dateServerResponse, out var serverDateTime))
            {
                Debug.LogWarning(dateServerResponse + " : failed to parse.");
            }

            var mskTime = new System.DateTimeOffset(serverDateTime).ToOffset(new System.TimeSpan(MskUTC, 0, 0));
            // ChangeTime first advances _currentHour by one, so it starts one before the Moscow hour.
            _currentHour = (mskTime.Hour + 23) % 24;
            // _loadSuccess must be set before ChangeTime runs. ChangeTime must run before
            // _lightChangeTime is overwritten, because it sets its own one-hour deadline;
            // _lightChangeTime starts at 0, so this first call passes.
            _loadSuccess = true;
            ChangeTime();
            // The rest of the current hour, after which the light changes again.
            var secondsToCloseHour = (MinutesInHour - mskTime.Minute) * SecondsInMinute - mskTime.Second;
            // At 14:20:30 the next change comes 2370 seconds later: (60 - 20) * 60 - 30.
            _lightChangeTime = Time.time + secondsToCloseHour;
        }

        private void Update()
        {
            ChangeTime();
        }

        private void ChangeTime()
        {
            if (!_loadSuccess || _lightChangeTime > Time.time)
            {
                return;
            }

            _currentHour = (_currentHour + 1) % 24;
            _timeDay = _timeHandler.DetermineTimeDay(_currentHour);
            _light.color = _colorHandler.ChangeColor(_timeDay, _currentHour);
            // During night hours the rotation stays as it was, while the color still turns black.
            if (_timeDay != TimeDay.Hight)
            {
                ChangeLightRotation();
            }

            _lightChangeTime = Time.time + SecondsInHour;
        }

        private void ChangeLightRotation()
        {
            float pitch;
            switch (_timeDay)
            {
                case TimeDay.Day:
                    pitch = 50;
                    break;
                case TimeDay.Morning:
                    // Morning pitch climbs 3 degrees an hour, from 30 at hour 4 to 48 at hour 10;
                    // evening pitch falls from 50 at hour 16 to 32 at hour 22.
                    pitch = 30 + (_currentHour % 24 - _timeHandler.GetStartTime(_timeDay)) * 3;
                    break;
                case TimeDay.Evening:
                    pitch = 50 - (_currentHour % 24 - _timeHandler.GetStartTime(_timeDay)) * 3;
                    break;
                default:
                    pitch = 0;
                    break;
            }

            // Yaw turns 10 degrees per hour counted from the morning start: hour 4 gives 10, hour
            // 12 gives 90 and hour 22 gives 190.
            var yaw = (_currentHour % 24 - _timeHandler.GetStartTime(TimeDay.Morning)) * 10 + 10;

            transform.rotation = Quaternion.Euler(pitch, yaw, 0);
        }
    }
}
