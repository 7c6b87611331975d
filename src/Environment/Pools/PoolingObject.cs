/*
 * Base for pooled scene objects. TypeId selects the pool stack, Init places the object on the
 * ground at a given point, and ResetState parks it at the origin, deactivated, until the pool
 * hands it out again.
 */
using NorsaVio.Helpers;
using UnityEngine;
using Vector3 = UnityEngine.Vector3;

namespace NorsaVio.Environment.Pools
{
    public class PoolingObject : MonoBehaviour, IPooling
    {
        private byte _typeId;
        public byte TypeId { get => _typeId; set => _typeId = value; }

        public void Init(Vector3 pos)
        {
            RaycastHelper.SnapToGround(ref pos);
            transform.position = pos;
        }

        public virtual void ResetState()
        {
            transform.position = Vector3.zero;
            gameObject.SetActive(false);
        }
    }
}
