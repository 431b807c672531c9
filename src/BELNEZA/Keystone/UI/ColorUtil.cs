/*
 * Converts between Unity colors and six-digit RRGGBB hex strings, dropping alpha on the way out
 * and forcing it opaque on the way in.
 */
using BELNEZA.Keystone.UI;
using UnityEngine;

namespace BELNEZA.Keystone.UI
{
    public class ColorUtil
    {
        static public string ColorToHex(Color32 color)
        {
            string ret = string.Empty;
            // Alpha is ignored, so the Color32 (255, 128, 0, any alpha) becomes "FF8000".
            string hex = color.r.ToString("X2") + color.g.ToString("X2") + color.b.ToString("X2");
            ret = hex;
            return ret;
        }

        static public Color HexToColor(string hex)
        {
            // Reads the first six characters as RR, GG and BB pairs. A leading '#' or fewer than
            // six characters makes Substring or byte.Parse throw.
            byte r = byte.Parse(hex.Substring(0, 2), System.Globalization.NumberStyles.HexNumber);
            byte g = byte.Parse(hex.Substring(2, 2), System.Globalization.NumberStyles.HexNumber);
            byte b = byte.Parse(hex.Substring(4, 2), System.Globalization.NumberStyles.HexNumber);
            return new Color32(r, g, b, 255);
        }
    }

}
