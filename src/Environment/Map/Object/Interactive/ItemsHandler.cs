using System.Collections.Generic;
using System.Linq;
using NorsaVio.Base;
using NorsaVio.Environment.Pools;
using NorsaVio.Gameplay;
using UnityEngine;
using Zenject;

namespace NorsaVio.Environment.Map.Object.Interactive
{
    /// <summary>
    /// Keeps the items the server reported for the player's map and shows those within
    /// VisibilityDistanceObjects, taking objects from the pools and giving far ones back.
    /// </summary>
    public class ItemsHandler<T> where T : ObjectInteractive
    {
        private class Item
        {
            public Vector3 Position;
            public string Type;
            public int Map;
            public bool Active;
        }

        [Inject] private readonly EnvironmentObjectsPools _pools;
        [Inject] private readonly LocalPlayerController _player;
        [Inject] private readonly AppController.AppSettings _settings;

        private readonly Dictionary<int, Item> _items = new Dictionary<int, Item>();
        private readonly Dictionary<int, T> _objects = new Dictionary<int, T>();

        /// <summary>
        /// An item the server sends again keeps its scan.
        /// </summary>
        public void AddItemData((float, float, string) data)
        {
            var id = ObjectInteractive.GetId(data.Item1, data.Item2);
            _items[id] = new Item
            {
                Position = new Vector3(data.Item1, 0f, data.Item2),
                Type = data.Item3,
                Map = _player.Map,
                Active = _items.TryGetValue(id, out var old) && old.Active
            };
        }

        /// <summary>
        /// Items left from another map are dropped.
        /// </summary>
        public void UpdateArea()
        {
            foreach (var id in _items.Keys.ToList())
            {
                var item = _items[id];
                if (item.Map != _player.Map)
                {
                    TryRemoveObject(id);
                    continue;
                }

                var visible = Vector3.Distance(_player.Position, item.Position) <= _settings.VisibilityDistanceObjects;
                if (visible && !_objects.ContainsKey(id))
                {
                    var obj = _pools.GetObject<T>(item.Type);
                    obj.Init(item.Position);
                    obj.Active = item.Active;
                    _objects.Add(id, obj);
                }
                else if (!visible && _objects.Remove(id, out var obj))
                {
                    _pools.ReturnObject(obj);
                }
            }
        }

        public bool TryRemoveObject(int id)
        {
            if (!_items.Remove(id))
            {
                return false;
            }

            if (_objects.Remove(id, out var obj))
            {
                _pools.ReturnObject(obj);
            }

            return true;
        }

        public bool TryActivateItem(int id)
        {
            if (!_items.TryGetValue(id, out var item))
            {
                return false;
            }

            item.Active = true;
            if (_objects.TryGetValue(id, out var obj))
            {
                obj.Active = true;
            }

            return true;
        }

        /// <summary>
        /// The shown object with the id, as the base type so that the pickup handlers can be
        /// tried in turn.
        /// </summary>
        public ObjectInteractive TryGetItemByHash(int id) => _objects.TryGetValue(id, out var obj) ? obj : null;
    }
}
