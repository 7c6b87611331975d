using System;
using UnityEngine;

namespace NorsaVio.Environment.Map.Object
{
    /// <summary>
    /// Tapping the object's collider calls Activate; the owner listens to OnActivate.
    /// </summary>
    public class ObjectActivator : MonoBehaviour
    {
        public event Action OnActivate;

        public void Activate()
        {
            OnActivate?.Invoke();
        }
    }
}
