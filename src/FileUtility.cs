/*
 * Wraps basic file reads and writes so that no exception reaches the caller. The readers turn any
 * failure into an empty string or null, and the writer ignores failures. On the OSX and Windows
 * web player platforms, both readers return at once without touching the file system.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public static class FileUtility
{
    public static string ReadAllText(string filename)
    {
        if (Application.platform == RuntimePlatform.OSXWebPlayer || Application.platform == RuntimePlatform.WindowsWebPlayer)
            return string.Empty;

        // Any exception, such as a missing file, yields string.Empty, so an empty file and a
        // failed read look the same to the caller.
        try
        {
            string result;
            using (var reader = new StreamReader(filename))
            {
                result = reader.ReadToEnd();
                reader.Close();
            }
            return result;
        }
        catch (System.Exception)
        {
            return string.Empty;
        }
    }

    public static List<string> ReadAllLines(string filename)
    {
        // Returns null here and on failure, while a readable empty file gives an empty list.
        if (Application.platform == RuntimePlatform.OSXWebPlayer || Application.platform == RuntimePlatform.WindowsWebPlayer)
            return null;
        
        try
        {
            var result = new List<string>();
            using (var reader = new StreamReader(filename))
            {
                string line;
                while ((line = reader.ReadLine()) != null)
                {
                    result.Add(line);
                }
            }
            return result;
        }
        catch (System.Exception)
        {
            return null;
        }
    }

    public static void WriteAllText(string path, string content)
    {
        try
        {
            using (var file = File.CreateText(path))
            {
                file.Write(content);
                file.Close();
            }
        }
        catch (System.Exception)
        {
        }
    }
}
