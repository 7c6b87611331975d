/*
 * Spawns lightning prefabs at random points inside this object's scaled and rotated rectangle, one
 * every 1/Frequency seconds, for as long as the coroutine runs.
 */
using UnityEngine;
using Zenject;

namespace NorsaVio.Environment.Weather.Lightning
{
    public class SpawnerLightning : MonoBehaviour
    {
        [Inject] private readonly Settings _settings;

        private float _halfLength;
        private float _halfWidth;

        private void Awake()
        {
            _halfLength = transform.localScale.z * 0.5f;
            _halfWidth = transform.localScale.x * 0.5f;
        }

        private void Start()
        {
            StartCoroutine(SpawnProcess());
        }

        private System.Collections.IEnumerator SpawnProcess()
        {
            // Frequency is read once, so later changes are ignored; 0.5 waits 2 s, and 0 gives an
            // infinite wait.
            YieldInstruction delaySpawn = new WaitForSeconds(1.0f / _settings.Frequency);
            while (true)
            {
                yield return delaySpawn;
                var pos = new Vector3(UnityEngine.Random.Range(-_halfWidth, _halfWidth), 0,
                    UnityEngine.Random.Range(-_halfLength, _halfLength));

                // Rotating the local offset aligns the rectangle with the object's rotation; the
                // offset's height is discarded below.
                pos = transform.rotation * pos;

                var spawnPos = new Vector3(transform.position.x + pos.x, transform.position.y,
                    transform.position.z + pos.z);
                Instantiate(_settings.LightningPrefab, spawnPos, _settings.LightningPrefab.transform.rotation);
            }
        }
    }
}
