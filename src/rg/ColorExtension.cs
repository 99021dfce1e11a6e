/*
 * An extension that returns a color with only its alpha replaced; Color is a struct, so the
 * caller's value is not changed.
 */
using UnityEngine;

namespace rg
{
    public static class ColorExtension
    {
        public static Color SetAlpha(this Color c, float a)
        {
            c.a = a;
            return c;
        }
    }
}
