// Stand-in for Zenject: the container, its bindings and the injection of fields, methods and constructors.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Zenject
{
    public class DiContainer
    {
        private const BindingFlags All = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        private readonly Dictionary<Type, List<Binding>> _bindings = new Dictionary<Type, List<Binding>>();
        private readonly HashSet<object> _injected = new HashSet<object>(ReferenceEqualityComparer.Instance);
        private GameObject _holder;

        public DiContainer()
        {
            BindInstance(this);
        }

        public Binding Bind<T>() => Add(new Binding(this, typeof(T)), typeof(T));

        public Binding BindInterfacesAndSelfTo<T>() => Add(new Binding(this, typeof(T)), typeof(T).GetInterfaces().Append(typeof(T)).ToArray());

        public Binding BindInstance<T>(T instance) => Bind<T>().FromInstance(instance);

        public Binding BindFactory<P1, TContract, TFactory>() => BindFactory(typeof(TContract), typeof(TFactory));
        public Binding BindFactory<P1, P2, TContract, TFactory>() => BindFactory(typeof(TContract), typeof(TFactory));
        public Binding BindFactory<P1, P2, P3, TContract, TFactory>() => BindFactory(typeof(TContract), typeof(TFactory));
        public Binding BindFactory<P1, P2, P3, P4, TContract, TFactory>() => BindFactory(typeof(TContract), typeof(TFactory));

        public T Resolve<T>() => (T)Get(typeof(T), null, []);

        public T Instantiate<T>(params object[] extraArgs) => (T)New(typeof(T), extraArgs);

        public GameObject InstantiatePrefab(Object prefab, Transform parent = null) => (GameObject)FromPrefab(prefab, parent, null, []);

        public T InstantiatePrefabForComponent<T>(Object prefab, params object[] extraArgs) => (T)FromPrefab(prefab, null, typeof(T), extraArgs);

        public void Inject(object instance) => Inject(instance, []);

        internal List<object> ResolveAll(Type type) => _bindings.TryGetValue(type, out var list) ? list.ConvertAll(b => b.Get([])) : [];

        private Binding Add(Binding binding, params Type[] types)
        {
            foreach (var type in types)
            {
                _bindings.TryAdd(type, new List<Binding>());
                _bindings[type].Add(binding);
            }
            return binding;
        }

        private Binding BindFactory(Type contract, Type factory)
        {
            var product = new Binding(this, contract);
            var binding = new Binding(this, factory).AsSingle();
            binding.Make = args => New(factory, args, f => ((FactoryBase)f).Make = product.Get);
            Add(binding, factory);
            return product;
        }

        internal object New(Type type, object[] extraArgs, Action<object> created = null)
        {
            var args = new List<object>(extraArgs);
            var ctors = type.GetConstructors(All);
            var ctor = ctors.FirstOrDefault(c => c.IsDefined(typeof(InjectAttribute)))
                ?? ctors.Where(c => c.IsPublic).OrderByDescending(c => c.GetParameters().Length).First();
            var obj = ctor.Invoke(BindingFlags.DoNotWrapExceptions, null, Params(ctor, type, args), null);
            created?.Invoke(obj);
            Inject(obj, args);
            return obj;
        }

        internal object NewComponent(Type type, object[] extraArgs)
        {
            var go = new GameObject(type.Name);
            go.transform.SetParent(Holder, false);
            go.AddComponent(type);
            return Place(go, null, type, extraArgs);
        }

        internal object FromPrefab(Object prefab, Transform parent, Type main, object[] extraArgs)
        {
            var clone = Object.Instantiate(prefab, Holder);
            return Place(clone as GameObject ?? ((Component)clone).gameObject, parent, main, extraArgs);
        }

        private Transform Holder
        {
            get
            {
                if (_holder == null)
                {
                    _holder = new GameObject("ZenjectHolder");
                    _holder.SetActive(false);
                }
                return _holder.transform;
            }
        }

        private object Place(GameObject go, Transform parent, Type main, object[] extraArgs)
        {
            var behaviours = go.GetComponentsInChildren<MonoBehaviour>(true);
            var component = main == null ? null : Array.Find(behaviours, main.IsInstanceOfType);
            foreach (var behaviour in behaviours)
            {
                Inject(behaviour, (object)behaviour == component ? [.. extraArgs] : []);
            }
            go.transform.SetParent(parent, false);
            return main == null ? go : component;
        }

        private void Inject(object obj, List<object> args)
        {
            if (!_injected.Add(obj))
            {
                return;
            }
            var types = new List<Type>();
            for (var t = obj.GetType(); t != null; t = t.BaseType)
            {
                types.Insert(0, t);
            }
            // Only [Inject] fields are set here. Zenject also injects [Inject] properties, which
            // this stub skips.
            foreach (var field in types.SelectMany(t => t.GetFields(All)).Where(f => f.IsDefined(typeof(InjectAttribute))))
            {
                field.SetValue(obj, Get(field.FieldType, obj.GetType(), args));
            }
            foreach (var method in types.SelectMany(t => t.GetMethods(All)).Where(m => m.IsDefined(typeof(InjectAttribute))))
            {
                method.Invoke(obj, BindingFlags.DoNotWrapExceptions, null, Params(method, obj.GetType(), args), null);
            }
        }

        private object[] Params(MethodBase method, Type owner, List<object> args) =>
            Array.ConvertAll(method.GetParameters(), p => Get(p.ParameterType, owner, args));

        private object Get(Type type, Type owner, List<object> args)
        {
            var i = args.FindIndex(a => a == null ? !type.IsValueType : type.IsInstanceOfType(a));
            if (i >= 0)
            {
                var arg = args[i];
                args.RemoveAt(i);
                return arg;
            }
            if (_bindings.TryGetValue(type, out var list))
            {
                // With several bindings for a type this stub returns the first one, whereas
                // Zenject's Resolve throws when it finds more than one match.
                return list[0].Get([]);
            }
            throw new ZenjectException($"Unable to resolve '{type}' for '{(object)owner ?? "DiContainer.Resolve"}'");
        }
    }

    public class Binding
    {
        private readonly DiContainer _container;
        private Type _type;
        private bool _single;
        private object _instance;
        internal Func<object[], object> Make;

        internal Binding(DiContainer container, Type type)
        {
            _container = container;
            _type = type;
            Make = args => container.New(_type, args, o => _instance = _single ? o : null);
        }

        public Binding To<TConcrete>()
        {
            _type = typeof(TConcrete);
            return this;
        }

        public Binding FromInstance(object instance)
        {
            Make = args =>
            {
                _container.Inject(instance);
                return instance;
            };
            return this;
        }

        public Binding FromComponentInNewPrefab(UnityEngine.Object prefab)
        {
            Make = args => _container.FromPrefab(prefab, null, _type, args);
            return this;
        }

        public Binding FromNewComponentOnNewGameObject()
        {
            Make = args => _container.NewComponent(_type, args);
            return this;
        }

        public Binding FromFactory<TCustomFactory>()
        {
            object factory = null;
            Make = args =>
            {
                factory ??= _container.New(typeof(TCustomFactory), []);
                return typeof(TCustomFactory).GetMethod("Create").Invoke(factory, BindingFlags.DoNotWrapExceptions, null, args, null);
            };
            return this;
        }

        public Binding AsSingle()
        {
            _single = true;
            return this;
        }

        internal object Get(object[] args) => _single ? _instance ??= Make(args) : Make(args);
    }
}
