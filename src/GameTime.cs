/*
 * Frame delta for game logic that reads zero while paused through Pause or while Unity's time
 * scale is about zero.
 */
using UnityEngine;

public class GameTime
{
    static bool _paused;

    public static float DeltaTime
    {
        get
        {
            return (_paused || Mathf.Approximately(0, Time.timeScale)) ? 0 : Time.deltaTime;
        }
    }

    public static void Pause()
    {
        _paused = true;
    }

    public static void Resume()
    {
        _paused = false;
    }
}
