/*
 * On Start, lays mountain entries over a jittered grid from -2400 up to just under 2400 on both x
 * and z. It then writes each entry as one text line to mountains.txt in the data folder, replacing
 * any earlier file.
 */
using UnityEngine;

namespace NorsaVio.Environment.Map
{
    public class MountainsGenerator : MonoBehaviour
    {
        public class MountainInfo
        {
            public int type;
            public int subtype;
            public Vector3 pos;
        }

        private void Start()
        {
            var mountains = new System.Collections.Generic.List<MountainInfo>();

            // Every step draws a new random gap, 45–59 between rows and 40–59 between columns,
            // because integer Random.Range excludes its maximum.
            for (var i = -2400; i < 2400; i += UnityEngine.Random.Range(45, 60))
            {
                for (var k = -2400; k < 2400; k += UnityEngine.Random.Range(40, 60))
                {
                    var pos = new Vector3(k, 0, i);
                    var subtype = UnityEngine.Random.Range(0, 14);
                    mountains.Add(new MountainInfo
                    {
                        type = 0,
                        subtype = subtype,
                        pos = pos
                    });
                }
            }

            System.IO.FileStream fileStream = new System.IO.FileStream(Application.dataPath + "/mountains.txt",
                System.IO.FileMode.Create);
            System.IO.StreamWriter streamWriter = new System.IO.StreamWriter(fileStream);
            // Each line holds type, subtype, x and z; the coordinates come from int counters, so
            // they print as whole numbers.
            foreach (var mountainInfo in mountains)
                streamWriter.Write(string.Format("{0} {1} {2} {3}\n", mountainInfo.type, mountainInfo.subtype,
                    mountainInfo.pos.x, mountainInfo.pos.z));
            streamWriter.Dispose();
            fileStream.Close();
            fileStream.Dispose();
        }
    }
}
