// Stand-in for the NativeGallery plug-in (not its code): the device's photo gallery is a folder
// under persistentDataPath, one folder an album; the saved image is a real PNG file.
using System;
using System.IO;
using UnityEngine;

public static class NativeGallery
{
    public enum Permission
    {
        Denied = 0,
        Granted = 1,
        ShouldAsk = 2
    }

    public delegate void MediaSaveCallback(string error);

    /// <summary>Device stand-in: what the person answered to the gallery permission.</summary>
    public static Permission permission = Permission.Granted;

    public static Permission CheckPermission() => permission;

    public static Permission SaveImageToGallery(Texture2D image, string album, string filename, MediaSaveCallback callback = null)
    {
        if (permission != Permission.Granted)
        {
            callback?.Invoke("Permission denied");
            return permission;
        }
        var folder = Directory.CreateDirectory(Path.Combine(Application.persistentDataPath, "Gallery", album)).FullName;
        var path = Path.Combine(folder, filename);
        File.WriteAllBytes(path, image.EncodeToPNG());
        Console.WriteLine("Saved to gallery: " + path);
        callback?.Invoke(null);
        return permission;
    }
}
