using NorsaVio.Environment.Map.Object.Decoration;
using NorsaVio.Environment.Map.Object.Decoration.Mountain;
using UnityEngine;

namespace NorsaVio.Start
{
    /// <summary>
    /// The environment prefabs a scene would hold, built as assets in code.
    /// </summary>
    public static class EnvironmentPrefabs
    {
        private const int MountainSubtypes = 14;

        public static PortObject Port() =>
            Create<PortObject>("Port", new Vector3(-400f, 0f, -420f), new Vector3(40f, 10f, 30f));

        public static AcademyObject Academy() =>
            Create<AcademyObject>("Academy", new Vector3(300f, 0f, -300f), new Vector3(30f, 20f, 30f));

        /// <summary>
        /// One mountain type with a prefab per subtype (MountainsGenerator draws 0 to 13), taller
        /// with each subtype.
        /// </summary>
        public static Mountain[][] Mountains()
        {
            var subtypes = new Mountain[MountainSubtypes];
            for (var i = 0; i < MountainSubtypes; i++)
            {
                subtypes[i] = Create<Mountain>("Mountain" + i, Vector3.zero, new Vector3(30f, 20f + i * 2f, 30f));
            }

            return new[] { subtypes };
        }

        private static T Create<T>(string name, Vector3 position, Vector3 size) where T : Component
        {
            var prefab = Prefab.Create(name);
            prefab.transform.position = position;
            var collider = prefab.AddComponent<BoxCollider>();
            collider.size = size;
            collider.center = new Vector3(0f, size.y * 0.5f, 0f);
            return prefab.AddComponent<T>();
        }
    }
}
