/*
 * Repeating lightning flash on one Light and AudioSource. Activate sets a dim gray color and arms
 * a random delay; after that delay each strike plays the sound and replays the intensity curve.
 * Update checks for a due strike before advancing the curve, so a strike's first frame evaluates
 * the curve at zero.
 */
using UnityEngine;

namespace NorsaVio.Environment.Weather.Lightning
{
    [RequireComponent(typeof(Light), typeof(AudioSource))]
    public class FlashLightning : MonoBehaviour
    {
        [SerializeField] private float _lifetime;
        [SerializeField] private Vector2 _minMaxDelay;
        [SerializeField] private AnimationCurve _curve;

        private Light _light;
        private AudioSource _audioSource;

        private Color _baseColor;
        private float _nextActivateTime;
        /// <summary>
        /// Starting at 1 keeps the intensity at the curve's end value until the first strike.
        /// </summary>
        private float _beginTime = 1f;
        private bool _isActive;

        private void Awake()
        {
            _light = GetComponent<Light>();
            _audioSource = GetComponent<AudioSource>();
            _baseColor = _light.color;
        }

        private void Update()
        {
            TryActivate();
            TryChangeIntensity();
        }

        public void Activate()
        {
            _nextActivateTime = Time.time + Random.Range(_minMaxDelay.x, _minMaxDelay.y);
            _light.color = new Color(0.18f, 0.18f, 0.18f);
            _isActive = true;
        }

        public void Deactivate()
        {
            _light.color = _baseColor;
            _isActive = false;
        }

        private void TryActivate()
        {
            if (!_isActive || _nextActivateTime > Time.time)
            {
                return;
            }

            _beginTime = 0;
            _audioSource.Play();
            _nextActivateTime = Time.time + _lifetime + Random.Range(_minMaxDelay.x, _minMaxDelay.y);
        }

        private void TryChangeIntensity()
        {
            // Lerp clamps to 0–1, so the intensity holds at the curve's last value after _lifetime
            // seconds; with _lifetime 0.5 the curve ends 0.5 s after the strike. This runs even
            // after Deactivate.
            var remap = Mathf.Lerp(0, 1, _beginTime);
            _light.intensity = _curve.Evaluate(remap);
            _beginTime += (1.0f / _lifetime) * Time.deltaTime;
        }
    }
}
