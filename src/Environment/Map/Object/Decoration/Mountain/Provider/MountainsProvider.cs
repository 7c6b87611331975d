using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using UnityEngine;

namespace NorsaVio.Environment.Map.Object.Decoration.Mountain.Provider
{
    /// <summary>
    /// Reads the layout MountainsGenerator writes at scene start, on first use, and creates
    /// mountains from the installer's prefabs.
    /// </summary>
    public class MountainsProvider
    {
        [Serializable]
        public class Settings
        {
            // Indexed by type, then subtype.
            public Mountain[][] Prefabs;
        }

        public class MountainConfig
        {
            public int Subtype;
            public Vector3 Point;
        }

        private readonly Settings _settings;
        private List<MountainConfig> _mountains;

        public List<MountainConfig> Mountains => _mountains ??= Read();

        public MountainsProvider(Settings settings)
        {
            _settings = settings;
        }

        public Mountain InstantiateObject(int type, int subtype)
        {
            return UnityEngine.Object.Instantiate(_settings.Prefabs[type][subtype]);
        }

        /// <summary>
        /// Each line is "type subtype x z".
        /// </summary>
        private static List<MountainConfig> Read()
        {
            var mountains = new List<MountainConfig>();
            foreach (var line in File.ReadAllLines(Application.dataPath + "/mountains.txt"))
            {
                var values = line.Split(' ');
                mountains.Add(new MountainConfig
                {
                    Subtype = int.Parse(values[1]),
                    Point = new Vector3(float.Parse(values[2], CultureInfo.InvariantCulture), 0f,
                        float.Parse(values[3], CultureInfo.InvariantCulture))
                });
            }

            return mountains;
        }
    }
}
