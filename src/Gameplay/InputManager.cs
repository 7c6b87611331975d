/*
 * Polls Unity's legacy Input on each Zenject tick. A left mouse press raises ActionTap with the
 * screen position, and Escape raises EscapePressed, each once per press.
 */
using System;
using UnityEngine;
using Zenject;

namespace NorsaVio.Gameplay
{
    public class InputManager : IInputSource, ITickable
    {
        public event Action<Vector3> ActionTap;
        public event Action EscapePressed;

        public void Tick()
        {
            if (Input.GetMouseButtonDown(0))
            {
                ActionTap?.Invoke(Input.mousePosition);
            }

            if (Input.GetKeyDown(KeyCode.Escape))
            {
                EscapePressed?.Invoke();
            }
        }
    }
}
