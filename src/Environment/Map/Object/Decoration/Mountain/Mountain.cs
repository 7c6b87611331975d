/*
 * A mountain decoration that is placed at a given position and destroyed along with its game
 * object.
 */
using UnityEngine;

namespace NorsaVio.Environment.Map.Object.Decoration.Mountain
{
    public class Mountain : MonoBehaviour
    {
        public void Init(Vector3 pos)
        {
            transform.position = pos;
        }

        public void Remove()
        {
            Destroy(gameObject);
        }
    }
}
