/*
 * Input events: a tap's screen position and the escape key.
 */
using System;
using UnityEngine;

namespace NorsaVio.Gameplay
{
    public interface IInputSource
    {
        event Action<Vector3> ActionTap;
        event Action EscapePressed;
    }
}
