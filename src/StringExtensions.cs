/*
 * Wraps text in a Unity rich-text colour tag.
 */
using UnityEngine;

public static class StringExtensions {
    // Unity rich text: red gives "<color=#FF0000FF>text</color>".
    public static string Colored(this string str, Color color) {
        return $"<color=#{ToHex(color.r)}{ToHex(color.g)}{ToHex(color.b)}{ToHex(color.a)}>{str}</color>";
    }

    static string ToHex(float channel) {
        // Clamps the channel to 0..1 and writes it as two hex digits; 0.5 gives 128, written 80.
        return Mathf.RoundToInt(Mathf.Clamp01(channel) * 255f).ToString("X2");
    }
}
