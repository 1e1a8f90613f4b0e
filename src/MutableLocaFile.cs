/*
 * Holds a localisation file in memory as entries grouped by key, lets callers read, set and delete
 * values, and writes the whole set back to the path it was loaded from. Loading happens once,
 * through LoadFromFile. Each change sets a dirty flag, which WriteIfDirty checks and a successful
 * write clears.
 */
using System;
using System.Collections.Generic;
using CustomFramework.MIDALIO2D;

[Serializable]
public class MutableLocaFile
{
    private MIDALIO2D_Reader _reader = new MIDALIO2D_Reader(false);
    private MIDALIO2D_Writer _writer = new MIDALIO2D_Writer();

    /// <summary>
    /// Only stored and exposed; writing always uses _fullFilePath.
    /// </summary>
    private string _assetPath;
    private string _fullFilePath;

    /// <summary>
    /// Maps each key to a list of entries, and GetLocaValue treats more than one entry per key as
    /// an error.
    /// </summary>
    private Dictionary<string, List<MIDALIO2D_Data>> _keyValues;
    private bool _isDirty;
    
    public string AssetPath => _assetPath;
    public bool IsDirty => _isDirty;

    private MutableLocaFile(string fullFilePath)
    {
        _fullFilePath = fullFilePath;
        _keyValues = _reader.ParseFromFile(fullFilePath);
    }

    public static MutableLocaFile LoadFromFile(string fullFilePath)
    {
        return new MutableLocaFile(fullFilePath);
    }

    public void SetAssetPath(string assetPath)
    {
        _assetPath = assetPath;
    }

    private void WriteToFile(string filePath)
    {
        // With an empty path nothing is written and the dirty flag stays set.
        if (!string.IsNullOrEmpty(filePath))
        {
            var allLocoData = CreateWritableData();
            _writer.WriteToFile(filePath, allLocoData);
            _isDirty = false;
            
            UnityEngine.Debug.Log("Write LocaFile: " + filePath);
        }
    }

    public void WriteIfDirty()
    {
        if(_isDirty)
            WriteToFile();
    }

    private void WriteToFile()
    {
        WriteToFile(_fullFilePath);
    }
    
    public string GetLocaValue(string key)
    {
        // A missing key and a key with several entries both return the empty string; only the
        // second case is logged.
        if (_keyValues.TryGetValue(key, out var value))
        {
            if (value.Count == 1)
                return value[0].Value;
            UnityEngine.Debug.LogError($"Found {value.Count} values for key {key} in loca file {_fullFilePath}. Only one is allowed!");
        }
        return "";
    }
    
    public void SetLocaValue(string key, string value)
    {
        if (!_keyValues.TryGetValue(key, out var list))
        {
            list = new List<MIDALIO2D_Data> {new MIDALIO2D_Data(key, value)};
            _keyValues.Add(key, list);
        }
        // For an existing key only the first entry changes, and any further entries under the key
        // are kept as they are.
        list[0].Value = value;
        _isDirty = true;
    }
    
    public void DeleteLocaKey(string key)
    {
        // Removes every entry under the key; the file becomes dirty only when the key existed.
        if (_keyValues.Remove(key))
        {
            _isDirty = true;
        }
    }

    private List<MIDALIO2D_Data> CreateWritableData()
    {
        var data = new List<MIDALIO2D_Data>();
        // Entries are flattened in the dictionary's enumeration order, keeping each key's entries
        // together.
        foreach (var kvs in _keyValues.Values)
        {
            for (int i = 0; i < kvs.Count; i++)
                data.Add(kvs[i]);
        }
        
        return data;
    }
}
