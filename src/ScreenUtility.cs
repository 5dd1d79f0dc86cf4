/*
 * Gives the main orthographic camera's visible world size: height is 2 × orthographicSize and
 * width is height × aspect, so size 5 at aspect 1.6 gives 10 by 16.
 */
using UnityEngine;

public class ScreenUtility
{
    public static float GetWidth()
    {
        var height = Camera.main.orthographicSize * 2.0f;
        var width = Camera.main.aspect * height;
        return width;
    }

    public static float GetHeight()
    {
        var height = Camera.main.orthographicSize * 2.0f;
        return height;
    }
}
