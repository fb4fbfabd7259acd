/*
 * Adds a string extension that forwards to string.Format with string-only arguments.
 */
using UnityEngine;

public static class  Extension{

    //-------------------------
    // Check StringFormat
    //-------------------------
    public static string Format(this string str, params string[] param)
    {
        return string.Format(str, param);
    }
}
