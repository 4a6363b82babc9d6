using System;
using System.IO;
using UnityEngine;

/// <summary>
/// Binary readers and writers over level files, either by file path (relative to the project
/// folder) or from Resources.
/// </summary>
public class IOHelper
{
    /// <summary>
    /// Null when the file does not exist.
    /// </summary>
    public static BinaryReader CreateFileStreamReader(string path)
    {
        if (!File.Exists(path))
        {
            return null;
        }
        return new BinaryReader(File.OpenRead(path));
    }

    /// <summary>
    /// Reads the bytes of the TextAsset Resources/folder/name; null when there is none.
    /// </summary>
    public static BinaryReader CreateFileStreamReaderFromResources(string name, string folder)
    {
        TextAsset asset = Resources.Load<TextAsset>(folder + "/" + name);
        if (asset == null)
        {
            return null;
        }
        return new BinaryReader(new MemoryStream(asset.bytes));
    }

    /// <summary>
    /// Creates the file's folder when missing; null when the file cannot be opened.
    /// </summary>
    public static BinaryWriter CreateFileStreamWriter(string path, FileMode mode)
    {
        try
        {
            string folder = Path.GetDirectoryName(path);
            if (folder != "" && !Directory.Exists(folder))
            {
                Directory.CreateDirectory(folder);
            }
            return new BinaryWriter(new FileStream(path, mode));
        }
        catch (Exception e)
        {
            Debug.LogError("IOHelper.CreateFileStreamWriter: " + path + " : " + e.Message);
            return null;
        }
    }
}
