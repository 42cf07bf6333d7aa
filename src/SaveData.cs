using UnityEngine;
using System;
using System.IO;
using System.Xml.Serialization;

/// <summary>
/// Writes objects as XML files under Application.persistentDataPath and reads them back.
/// </summary>
public static class SaveData
{
	public delegate void EventDataSaved();

	// Raised after every save.
	public static event EventDataSaved E_EventDataSaved;

	public static void Save(object data, string fileName)
	{
		XmlSerializer serializer = new XmlSerializer(data.GetType());
		using (FileStream stream = File.Create(Path.Combine(Application.persistentDataPath, fileName)))
		{
			serializer.Serialize(stream, data);
		}

		if (E_EventDataSaved != null)
			E_EventDataSaved();
	}

	// Gives null when nothing has been saved under that name.
	public static object Load(string fileName, Type type)
	{
		string path = Path.Combine(Application.persistentDataPath, fileName);
		if (!File.Exists(path))
			return null;

		XmlSerializer serializer = new XmlSerializer(type);
		using (FileStream stream = File.OpenRead(path))
		{
			return serializer.Deserialize(stream);
		}
	}
}
