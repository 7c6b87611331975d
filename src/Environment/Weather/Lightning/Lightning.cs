/*
 * One-shot lightning light that destroys its GameObject after _lifetime seconds and meanwhile
 * drives the light's intensity along the curve from time 0 to 1.
 */
using UnityEngine;

namespace NorsaVio.Environment.Weather.Lightning
{
    public class Lightning : MonoBehaviour
    {
        [SerializeField] private float _lifetime;
        [SerializeField] private AnimationCurve _curve;

        [Space]
        [SerializeField] private Light _light;

        private float _beginTime;

        private void Start()
        {
            _beginTime = 0;
            Destroy(gameObject, _lifetime);
        }

        private void Update()
        {
            var remap = Mathf.Lerp(0, 1, _beginTime);
            _light.intensity = _curve.Evaluate(remap);
            _beginTime += (1.0f / _lifetime) * Time.deltaTime;
        }
    }
}
