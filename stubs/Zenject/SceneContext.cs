// Stand-in for Zenject: [Inject], installers and the scene context that runs them, injects the scene and ticks.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Zenject
{
    public class InjectAttribute : Attribute
    {
    }

    public class ZenjectException : Exception
    {
        public ZenjectException(string message) : base(message)
        {
        }
    }

    public interface IInitializable
    {
        void Initialize();
    }

    public interface ITickable
    {
        void Tick();
    }

    public abstract class MonoInstaller : MonoBehaviour
    {
        protected internal DiContainer Container;

        public abstract void InstallBindings();
    }

    public class SceneContext : MonoBehaviour
    {
        public List<MonoInstaller> Installers = new List<MonoInstaller>();
        private readonly DiContainer _container = new DiContainer();
        private List<object> _initializables;
        private List<object> _tickables;

        private void Awake()
        {
            foreach (var installer in Installers)
            {
                installer.Container = _container;
                installer.InstallBindings();
            }
            // Injects every MonoBehaviour in all loaded scenes, inactive ones included, while
            // Zenject injects only the objects of its own scene.
            foreach (var behaviour in FindObjectsOfType<MonoBehaviour>(true))
            {
                _container.Inject(behaviour);
            }
            _initializables = _container.ResolveAll(typeof(IInitializable));
            _tickables = _container.ResolveAll(typeof(ITickable));
        }

        private void Start()
        {
            foreach (IInitializable initializable in _initializables)
            {
                initializable.Initialize();
            }
        }

        private void Update()
        {
            foreach (ITickable tickable in _tickables)
            {
                tickable.Tick();
            }
        }
    }
}
