/*
 * Saves and loads game data as binary files in the persistent data path. There is one file per
 * game-mode slot and a separate global file, savedata0.dat. Start registers with GameManager's
 * GameData and takes its per-slot and global SaveData objects; loads then write back into those
 * objects. Each file is a fixed sequence of seven BinaryFormatter objects: bool, int, string,
 * float and date key/value lists, then Vector3 and Quaternion values flattened into parallel
 * arrays that BinaryFormatter can write. Every reader must take the objects in that same order,
 * and each method sets path before touching a file.
 */
using System;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;
using RalbeTec.SMC;

public class StoreDataManager : MonoBehaviour {
    private string path;
    /// <summary>
    /// Taken from GameData in Start; LoadGame replaces its lists with the ones read from disk.
    /// </summary>
    private SaveData saveData;
    private SaveData saveGlobalData;

    /// <summary>
    /// Raised only by SaveGame, before anything is flattened, so handlers can write their state
    /// into saveData and have it included. SaveGameGlobal does not raise it.
    /// </summary>
    public event Action Save;

    // Start is called before the first frame update
    void Start () {
        GameManager.Instance.GameData.SetStorage (this);
        saveData = GameManager.Instance.GameData.SaveData;
        saveGlobalData = GameManager.Instance.GameData.SaveGlobalData;
        path = Application.persistentDataPath + "/savedata.dat";
    }

    /// <summary>
    /// The slot number is appended after "savedata0". For example, slot 3 gives savedata03.dat and
    /// slot 10 gives savedata010.dat.
    /// </summary>
    public void SetSlot (int i) {
        path = Application.persistentDataPath + "/savedata0" + i.ToString () + ".dat";
    }

    public void SaveGame () {
        // The slot is the current game mode cast to int.
        int slot = (int) GameManager.Instance.CurGameMode;

        Save?.Invoke ();

        SetSlot (slot);
        BinaryFormatter bf = new BinaryFormatter ();
        // Any old file is removed first, so the new file holds only this save.
        if (File.Exists (path)) {
            File.Delete (path);
        }
        FileStream file = File.Create (path);

        // The arrays are sized to the current vector count. SaveVectors then fills them index by
        // index, pairing values[i] with keys[i].
        Vector3Class vectors = new Vector3Class (saveData.vector3KeyValuePairLists.values.Count);
        SaveVectors (ref vectors, saveData);
        QuaternionClass quaternions = new QuaternionClass (saveData.quaternionKeyValuePairLists.values.Count);
        SaveQuaternions (ref quaternions, saveData);

        // The order of these seven writes is the file format; LoadGame, LoadGameGlobal and
        // LoadStatistics read in exactly this order.
        bf.Serialize (file, saveData.boolKeyValuePairLists);
        bf.Serialize (file, saveData.intKeyValuePairLists);
        bf.Serialize (file, saveData.stringKeyValuePairLists);
        bf.Serialize (file, saveData.floatKeyValuePairLists);
        bf.Serialize (file, saveData.dateKeyValuePairLists);
        bf.Serialize (file, vectors);
        bf.Serialize (file, quaternions);
        file.Close ();
    }

    /// <summary>
    /// Uses the same format as SaveGame but writes saveGlobalData to savedata0.dat, and does not
    /// raise Save.
    /// </summary>
    public void SaveGameGlobal () {
        Debug.Log ("SaveGlobal");
        path = Application.persistentDataPath + "/savedata0.dat";

        BinaryFormatter bf = new BinaryFormatter ();
        if (File.Exists (path)) {
            File.Delete (path);
        }
        FileStream file = File.Create (path);

        Vector3Class vectors = new Vector3Class (saveGlobalData.vector3KeyValuePairLists.values.Count);
        SaveVectors (ref vectors, saveGlobalData);
        QuaternionClass quaternions = new QuaternionClass (saveGlobalData.quaternionKeyValuePairLists.values.Count);
        SaveQuaternions (ref quaternions, saveGlobalData);

        bf.Serialize (file, saveGlobalData.boolKeyValuePairLists);
        bf.Serialize (file, saveGlobalData.intKeyValuePairLists);
        bf.Serialize (file, saveGlobalData.stringKeyValuePairLists);
        bf.Serialize (file, saveGlobalData.floatKeyValuePairLists);
        bf.Serialize (file, saveGlobalData.dateKeyValuePairLists);
        bf.Serialize (file, vectors);
        bf.Serialize (file, quaternions);
        file.Close ();
    }

    /// <summary>
    /// Copies each vector's components and key into the same index of the parallel arrays. The
    /// arrays must be at least values.Count long, and keys must line up with values.
    /// </summary>
    void SaveVectors (ref Vector3Class vectors, SaveData source) {
        var v = source.vector3KeyValuePairLists;

        for (int i = 0; i < v.values.Count; i++) {
            vectors.x[i] = v.values[i].x;
            vectors.y[i] = v.values[i].y;
            vectors.z[i] = v.values[i].z;
            vectors.key[i] = v.keys[i];
        }
    }

    void SaveQuaternions (ref QuaternionClass quaternions, SaveData source) {
        var v = source.quaternionKeyValuePairLists;

        for (int i = 0; i < v.values.Count; i++) {
            quaternions.x[i] = v.values[i].x;
            quaternions.y[i] = v.values[i].y;
            quaternions.z[i] = v.values[i].z;
            quaternions.w[i] = v.values[i].w;
            quaternions.key[i] = v.keys[i];
        }
    }

    /// <summary>
    /// Replaces the five primitive lists outright. Vectors and quaternions are instead written
    /// entry by entry through TrySetValue, so those lists are not cleared first.
    /// </summary>
    public void LoadGame (int slot) {
        SetSlot (slot);
        if (File.Exists (path)) {
            BinaryFormatter bf = new BinaryFormatter ();
            using FileStream file = File.Open (path, FileMode.Open);
            SaveData.KeyValuePairLists<bool> boolKeys = (SaveData.KeyValuePairLists<bool>) bf.Deserialize (file);
            SaveData.KeyValuePairLists<int> intKeys = (SaveData.KeyValuePairLists<int>) bf.Deserialize (file);
            SaveData.KeyValuePairLists<string> stringKeys = (SaveData.KeyValuePairLists<string>) bf.Deserialize (file);
            SaveData.KeyValuePairLists<float> floatKeys = (SaveData.KeyValuePairLists<float>) bf.Deserialize (file);
            SaveData.KeyValuePairLists<DateTime> dateKeys = (SaveData.KeyValuePairLists<DateTime>) bf.Deserialize (file);
            Vector3Class vectors = (Vector3Class) bf.Deserialize (file);
            QuaternionClass quaternions = (QuaternionClass) bf.Deserialize (file);
            file.Close ();
            saveData.boolKeyValuePairLists = boolKeys;
            saveData.intKeyValuePairLists = intKeys;
            saveData.stringKeyValuePairLists = stringKeys;
            saveData.floatKeyValuePairLists = floatKeys;
            saveData.dateKeyValuePairLists = dateKeys;

            // The loop count comes from the arrays in the file, not from the current lists.
            for (int i = 0; i < vectors.key.Length; i++) {
                Vector3 value = new Vector3 (vectors.x[i], vectors.y[i], vectors.z[i]);
                saveData.vector3KeyValuePairLists.TrySetValue (vectors.key[i], value);
            }

            for (int i = 0; i < quaternions.key.Length; i++) {
                Quaternion value = new Quaternion (quaternions.x[i], quaternions.y[i], quaternions.z[i], quaternions.w[i]);
                saveData.quaternionKeyValuePairLists.TrySetValue (quaternions.key[i], value);
            }
        } else {
            // A missing file holds no keys, so another slot's keys are not read back.
            saveData.Reset ();
            GameManager.Instance.ResetGame ();
        }
    }

    /// <summary>
    /// Mirrors LoadGame for savedata0.dat and saveGlobalData. A missing file resets the global data
    /// and also calls ResetGame.
    /// </summary>
    public void LoadGameGlobal () {
        path = Application.persistentDataPath + "/savedata0.dat";

        if (File.Exists (path)) {
            BinaryFormatter bf = new BinaryFormatter ();
            using FileStream file = File.Open (path, FileMode.Open);
            SaveData.KeyValuePairLists<bool> boolKeys = (SaveData.KeyValuePairLists<bool>) bf.Deserialize (file);
            SaveData.KeyValuePairLists<int> intKeys = (SaveData.KeyValuePairLists<int>) bf.Deserialize (file);
            SaveData.KeyValuePairLists<string> stringKeys = (SaveData.KeyValuePairLists<string>) bf.Deserialize (file);
            SaveData.KeyValuePairLists<float> floatKeys = (SaveData.KeyValuePairLists<float>) bf.Deserialize (file);
            SaveData.KeyValuePairLists<DateTime> dateKeys = (SaveData.KeyValuePairLists<DateTime>) bf.Deserialize (file);
            Vector3Class vectors = (Vector3Class) bf.Deserialize (file);
            QuaternionClass quaternions = (QuaternionClass) bf.Deserialize (file);
            file.Close ();
            saveGlobalData.boolKeyValuePairLists = boolKeys;
            saveGlobalData.intKeyValuePairLists = intKeys;
            saveGlobalData.stringKeyValuePairLists = stringKeys;
            saveGlobalData.floatKeyValuePairLists = floatKeys;
            saveGlobalData.dateKeyValuePairLists = dateKeys;

            for (int i = 0; i < vectors.key.Length; i++) {
                Vector3 value = new Vector3 (vectors.x[i], vectors.y[i], vectors.z[i]);
                saveGlobalData.vector3KeyValuePairLists.TrySetValue (vectors.key[i], value);
            }

            for (int i = 0; i < quaternions.key.Length; i++) {
                Quaternion value = new Quaternion (quaternions.x[i], quaternions.y[i], quaternions.z[i], quaternions.w[i]);
                saveGlobalData.quaternionKeyValuePairLists.TrySetValue (quaternions.key[i], value);
            }
        } else {
            saveGlobalData.Reset ();
            GameManager.Instance.ResetGame ();
        }
    }

    /// <summary>
    /// Reads the current game mode's slot file for display without touching saveData. It returns
    /// null when the file does not exist.
    /// </summary>
    public GameStatistic LoadStatistics () {
        int slot = ((int) GameManager.Instance.CurGameMode);

        SetSlot (slot);
        if (File.Exists (path)) {
            BinaryFormatter bf = new BinaryFormatter ();
            using FileStream file = File.Open (path, FileMode.Open);
            // The bool and int lists are read and discarded only to move the stream forward to the
            // string list.
            bf.Deserialize (file);
            bf.Deserialize (file);
            SaveData.KeyValuePairLists<string> stringKeys = (SaveData.KeyValuePairLists<string>) bf.Deserialize (file);
            SaveData.KeyValuePairLists<float> floatKeys = (SaveData.KeyValuePairLists<float>) bf.Deserialize (file);
            SaveData.KeyValuePairLists<DateTime> dateKeys = (SaveData.KeyValuePairLists<DateTime>) bf.Deserialize (file);

            // A temporary SaveData is built so that its Load lookups can be used on just the three
            // lists read.
            SaveData saveData = new SaveData ();
            saveData.stringKeyValuePairLists = stringKeys;
            saveData.floatKeyValuePairLists = floatKeys;
            saveData.dateKeyValuePairLists = dateKeys;

            // The starting values passed by ref are the defaults for keys that Load does not set.
            DateTime dateSaved = default (DateTime);
            saveData.Load ("Date", ref dateSaved);

            float timePlayed = 0;
            saveData.Load ("TimePlayed", ref timePlayed);

            string sceneName = "";
            saveData.Load ("Scene", ref sceneName);

            string placeSaved = "";
            saveData.Load ("PlaceSaved", ref placeSaved);
            file.Close ();

            return new GameStatistic (sceneName, placeSaved, dateSaved, timePlayed);
        }
        return null;
    }

    /// <summary>
    /// Deletes the slot's file; a missing file does nothing.
    /// </summary>
    public void Clear (int slot) {
        SetSlot (slot);
        if (File.Exists (path)) {
            File.Delete (path);
        }
    }

    public void ClearGlobal () {
        path = Application.persistentDataPath + "/savedata0.dat";
        if (File.Exists (path)) {
            File.Delete (path);
        }
    }
}

/// <summary>
/// Summary of a saved slot, as returned by LoadStatistics. TimePlayedInSeconds comes from the
/// "TimePlayed" float.
/// </summary>
[System.Serializable]
public class GameStatistic {
    public string SceneName;

    public string PlaceSaved;

    public DateTime DateSaved;

    public float TimePlayedInSeconds;

    public GameStatistic (string scene, string place, DateTime date, float time) {
        SceneName = scene;
        PlaceSaved = place;
        DateSaved = date;
        TimePlayedInSeconds = time;
    }
}

/// <summary>
/// Stores Vector3 entries as parallel arrays: entry i is (x[i], y[i], z[i]) under key[i]. All four
/// arrays are allocated to the given amount, and 0 gives empty arrays.
/// </summary>
[System.Serializable]
public class Vector3Class {
    public float[] x;
    public float[] y;
    public float[] z;
    public string[] key;
    public Vector3Class (int amount) {
        x = new float[amount];
        y = new float[amount];
        z = new float[amount];
        key = new string[amount];
    }
}

/// <summary>
/// Stores quaternions as parallel arrays in the same layout as Vector3Class, with an added w array;
/// entry i is (x[i], y[i], z[i], w[i]) under key[i].
/// </summary>
[System.Serializable]
public class QuaternionClass {
    public float[] x;
    public float[] y;
    public float[] z;
    public float[] w;
    public string[] key;
    public QuaternionClass (int amount) {
        x = new float[amount];
        y = new float[amount];
        z = new float[amount];
        w = new float[amount];
        key = new string[amount];
    }
}
