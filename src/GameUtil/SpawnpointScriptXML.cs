using System.IO;
using System.Xml.Serialization;
using UnityEngine;

namespace GameUtil {
    /// <summary>
    /// A level's spawn script, kept as XML in the Resources folder at Levels/(level)/SpawnpointScript.
    /// </summary>
    [XmlRoot("SpawnpointScript")]
    public class SpawnpointScriptXML {
        static string ResourcePath(string levelName) {
            return "Levels/" + levelName + "/SpawnpointScript";
        }

        /// <summary>
        /// False when the level has no spawn script yet.
        /// </summary>
        public static bool LoadSpawnpointScript(string levelName, out SpawnpointScriptXML script) {
            return OgmoLoader.LoadXML<SpawnpointScriptXML>(ResourcePath(levelName), out script);
        }

        public void SaveToFile(string levelName) {
            string path = Path.Combine(Application.dataPath, "Resources", ResourcePath(levelName) + ".xml");
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            using (var writer = new StreamWriter(path)) {
                new XmlSerializer(typeof(SpawnpointScriptXML)).Serialize(writer, this);
            }
            Debug.Log("Saved spawn script for " + levelName + " to " + path);
        }
    }
}
