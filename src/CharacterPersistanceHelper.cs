using System.Diagnostics;
using System.Linq;
using UnityEngine;
using System;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using Debug = UnityEngine.Debug;

[DisallowMultipleComponent]
public class CharacterPersistenceHelper : MonoBehaviour {

	public CharacterInfo[] Characters;

    [HideInInspector]
	public static CharacterPersistenceHelper instance;
    
	/// <summary>
	/// Appended directly to persistentDataPath, hence the leading slash.
	/// </summary>
	private const string fileName = "/CharacterInfo.dat";
	private CharacterInfoSerialisable[] characterInfoObjects;
	/// <summary>
	/// Keeps the inspector objects from Init, before any merge replaces them, so a delete can
	/// restore them.
	/// </summary>
	private CharacterInfoSerialisable[] characterInfoObjectsInitialValues;

	void Awake() {
		//Instead of Start
		Init();
	}

	public void Init () {

        // Only the first instance initialises; later ones return early and leave the static
        // reference untouched.
        if(instance != null)
		    return;

		instance = this;

		// Copies, so a purchase before any save does not change the values a reset goes back to.
		characterInfoObjectsInitialValues = new CharacterInfoSerialisable[Characters.Length];
		for (int i = 0; i < Characters.Length; i++) {
			characterInfoObjectsInitialValues[i] = new CharacterInfoSerialisable(Characters[i].CharacterInfoSerialisable);
		}

		loadLocalConfiguration();
	}

	public CharacterInfo getCharacterWithId(int id) {
		CharacterInfo result = null;
		foreach (CharacterInfo character in Characters) {
			if (character.CharacterInfoSerialisable.Id == id) {
				result = character;
				break;
			}
		}
		return result;
	}

	/// <summary>
	/// Returns 0 when the id is not found, the same as for the first character.
	/// </summary>
	public int getScreenIndexForId(int id) {
		int result = 0;
		for (int i = 0; i < Characters.Length; i++) {
			if (Characters[i].CharacterInfoSerialisable.Id == id) {
				result = i;
				break;
			}
		}
		return result;
	}

	/// <summary>
	/// Merges the data configured in editor (which is set in characterInfo array and the local persistance done in runtime.
	/// If a skin has repriced or renamed in editor the constant data from the editor will be taken.
	/// If a new skin has added in editor since the app has released, the new skins will be available
	/// </summary>
	/// <param name="loadedConfiguration">Loaded configuration.</param>
	private void mergeEditorAndLocalConfigurations(CharacterConfiguration loadedConfiguration) {
		// The editor list drives the result: only characters present in the editor survive, and
		// saved entries for unknown ids are dropped.
		characterInfoObjects = new CharacterInfoSerialisable[Characters.Length];

		for (int i = 0; i < Characters.Length; i++) {
			CharacterInfoSerialisable characterInfoObject = new CharacterInfoSerialisable();
			characterInfoObject.Name = Characters[i].CharacterInfoSerialisable.Name;
			characterInfoObject.PurchacePrice = Characters[i].CharacterInfoSerialisable.PurchacePrice;
			characterInfoObject.Id = Characters[i].CharacterInfoSerialisable.Id;
			
			// Only the unlock state comes from the save; name, price and id always come from the
			// editor.
			CharacterInfoSerialisable loadCharacterInfo = loadedConfiguration.GetCharacterWithId(characterInfoObject.Id);
			// Characters missing from the save keep the default locked state.
			if (loadCharacterInfo != null) {
				characterInfoObject.IsUnlocked = loadCharacterInfo.IsUnlocked;
			}
			
			characterInfoObjects[i] = characterInfoObject;
			// Replaces the serialisable object on the scene component, so earlier references to it
			// no longer see changes.
			Characters[i].CharacterInfoSerialisable = characterInfoObject;
		}
		
	}

	private void loadLocalConfiguration() {
		// With no save file, the editor objects are used as they are, shared rather than copied.
		if(File.Exists(Application.persistentDataPath + fileName)) {
			BinaryFormatter bf = new BinaryFormatter();
			//Only the character data types may be read back from the file
			bf.Binder = new CharacterConfigurationBinder();
			//Open file
			FileStream file = File.Open(Application.persistentDataPath + fileName, FileMode.Open,FileAccess.Read);
			//Extact the CharacterConfiguraion typed object from the stream of bytes read from the file
			try {
				CharacterConfiguration cfg =(CharacterConfiguration) bf.Deserialize(file);
				mergeEditorAndLocalConfigurations(cfg);
			}
			finally {
				file.Close();
			}
		}
		else {
			characterInfoObjects = new CharacterInfoSerialisable[Characters.Length];

			for (int i = 0; i < Characters.Length; i++) {
				characterInfoObjects[i] = Characters[i].CharacterInfoSerialisable;
			}
		}
	}

	private void saveLocalConfiguration() {
		BinaryFormatter bf = new BinaryFormatter();
		
		FileStream file;
		//determine if file exists
		if( File.Exists(Application.persistentDataPath + fileName)) {
			//open it if so
			file=File.OpenWrite(Application.persistentDataPath + fileName);
		}
		else {
			//otherwise create a new file
			file=File.Create(Application.persistentDataPath + fileName);	
		}
		//serialize the CharacterConfiguration instance and save it to the created or found file
		try {
			bf.Serialize(file,new CharacterConfiguration(characterInfoObjects));
		}
		finally {
			file.Close();
		}
	}

	public void DeleteLocalConfiguration() {
		// Afterwards the editor defaults are restored as fresh copies, so they do not alias the
		// initial values.
		File.Delete(Application.persistentDataPath + fileName);
		for (int i = 0; i < Characters.Length; i++){
		    var info = new CharacterInfoSerialisable(characterInfoObjectsInitialValues[i]);
            Characters[i].CharacterInfoSerialisable = info;
            characterInfoObjects[i] = info;
        }
	}

    /// <summary>
    /// Saving on pause as well covers mobile, where the app may be killed without a quit event.
    /// </summary>
    void OnApplicationQuit() {
        saveLocalConfiguration();
    }

    void OnApplicationPause(bool paused) {
        if(paused)
            saveLocalConfiguration();
    }

    /// <summary>
    /// Restricts deserialization of the saved file to the character configuration types.
    /// </summary>
    private sealed class CharacterConfigurationBinder : SerializationBinder {
        public override Type BindToType(string assemblyName, string typeName) {
            if (typeName == typeof(CharacterConfiguration).FullName)
                return typeof(CharacterConfiguration);
            if (typeName == typeof(CharacterInfoSerialisable).FullName)
                return typeof(CharacterInfoSerialisable);
            if (typeName == typeof(CharacterInfoSerialisable[]).FullName)
                return typeof(CharacterInfoSerialisable[]);
            // Any other type name aborts deserialisation instead of being resolved.
            throw new SerializationException("Unexpected type in character data: " + typeName);
        }
    }
}

/// <summary>
/// Stores the persistent data for player characters.
/// </summary>
[Serializable]
public class CharacterConfiguration {
	
	public CharacterInfoSerialisable[] Characters;

	public CharacterConfiguration(CharacterInfoSerialisable[] characters) {
		Characters = characters;
	}

	public CharacterInfoSerialisable GetCharacterWithId(int id) {
		CharacterInfoSerialisable result = null;
		// Throws if the loaded array is null.
		foreach (CharacterInfoSerialisable character in Characters) {
			if (character.Id == id) {
				result = character;
				break;
			}
		}
		// Null when no entry matches; the merge treats that as locked.
		return result;
	}
}
