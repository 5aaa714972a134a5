/*
 * Saves an object as JSON to one file per name under the persistent data path, and loads it back
 * by overwriting the fields of an existing object.
 */
using UnityEngine;
using System.IO;

public class PersistableSO {

	private string filePath;

	public PersistableSO(string persisterName)
	{
		this.filePath = Application.persistentDataPath + string.Format("/{0}.pso", persisterName);
	}

	public void Load(object objectOutput)
	{
		// With no saved file, Load leaves the object unchanged.
		if (!File.Exists (filePath)) {
			return;
		}

		string jsonFromFile = File.ReadAllText (filePath);

		JsonUtility.FromJsonOverwrite(jsonFromFile, objectOutput);
	}

	public void Save(object objectToSave)
	{
		string jsonFromObject = JsonUtility.ToJson (objectToSave);

		File.WriteAllText (filePath, jsonFromObject);
	}
}
