using System;
using UnityEngine;
using System.IO;

public class FileSystemFinder 
{

    public static string InternalDataPath
    {
        get { return "/data/data/com.studio.sniper3d/files"; }
    }

    public static string ExternalDataPath
    {
        get { return "/mnt/sdcard/Android/data/com.studio.sniper3d/files"; }
    }

    public static string NoMountDataPath
    {
        get { return "/sdcard/Android/data/com.studio.sniper3d/files"; }
    }

    /// <summary>
    /// it return the right path to store the save file:
    /// it first try to catch the path within Android
    /// if ended up with any mistake in the process then it tries with the Application.persistentDataPath
    /// </summary>
    /// <returns>The file path.</returns>
    public static string GetFilePath()
    {
        string filePath = string.Empty;
        string errorMessage;

        filePath = GetAndroidDataPathWay1(out errorMessage);

        if (string.IsNullOrEmpty(filePath))
        {
            filePath = GetAndroidDataPathWay2(out errorMessage);       
        }

        if (string.IsNullOrEmpty(filePath))
        {
            filePath = Application.persistentDataPath;
        }

        return filePath;
    }


    /// <summary>
    /// step-by-step method to get the right user data path to save the file
    /// This is the supose default android data path
    /// </summary>
    /// <param name="error">Error.</param>
    public static string GetAndroidDataPathWay1(out string error)
    {
        string filePath = string.Empty;
        error = string.Empty;

        try
        {
            //STEP 1: get the global java environment
            IntPtr cw = AndroidJNI.FindClass("android/content/ContextWrapper");

            //STEP 2: get the method to ask for files dir
            IntPtr method_getFilesDir = AndroidJNIHelper.GetMethodID(cw, "getFilesDir", "()Ljava/io/File;");

            using (var unityClassPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
            using (var curActivity = unityClassPlayer.GetStatic<AndroidJavaObject>("currentActivity"))
            {
                //STEP 3: make the call and save
                IntPtr FileObject = AndroidJNI.CallObjectMethod(curActivity.GetRawObject(), method_getFilesDir, new jvalue[0]);

                IntPtr fileClass = AndroidJNI.FindClass("java/io/File");

                IntPtr Method_getAbsolutePath = AndroidJNIHelper.GetMethodID(fileClass, "getAbsolutePath", "()Ljava/lang/String;");

                filePath = AndroidJNI.CallStringMethod(FileObject, Method_getAbsolutePath, new jvalue[0]);
            }
        }
        catch (System.Exception e)
        {
            error = "exception: " + e.Message;

        }

        return filePath;
    }

    public static string GetAndroidDataPathWay2(out string error)
    {
        string filePath = string.Empty;
        error = string.Empty;

        try
        {
            //STEP 1: get the global java environment and unity
            using (var unityClassPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
            using (var curActivity = unityClassPlayer.GetStatic<AndroidJavaObject>("currentActivity"))
            {
                //STEP 2: make the call and save
                filePath = curActivity.Call<AndroidJavaObject>("getFilesDir").Call<string>("getCanonicalPath");
            }
        }
        catch (System.Exception e)
        {
            error = "exception: " + e.Message;
        }

        return filePath;
    }
}
