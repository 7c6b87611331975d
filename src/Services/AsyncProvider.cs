using System.Collections;
using UnityEngine;

namespace NorsaVio.Services
{
    /// <summary>
    /// Runs coroutines for classes that are not MonoBehaviours.
    /// </summary>
    public class AsyncProvider : MonoBehaviour
    {
        public void StartAsync(IEnumerator routine) => StartCoroutine(routine);
    }
}
