using System;
using System.IO;
using System.Xml.Serialization;
using UnityEngine;

public static class OgmoLoader {
	/// <summary>
	/// Reads the text resource at path (no extension) into a T; false if it is missing or does not
	/// deserialize.
	/// </summary>
	public static bool LoadXML<T>(string path, out T data) {
		data = default(T);
		TextAsset asset = Resources.Load<TextAsset>(path);
		if(asset == null) {
			Debug.LogWarning("[OgmoLoader] - No resource at \"" + path + "\"");
			return false;
		}

		try {
			using(StringReader reader = new StringReader(asset.text)) {
				data = (T)new XmlSerializer(typeof(T)).Deserialize(reader);
			}
		} catch(Exception e) {
			Debug.LogError("[OgmoLoader] - Couldn't read \"" + path + "\": " + e.Message);
			return false;
		}
		return true;
	}
}
