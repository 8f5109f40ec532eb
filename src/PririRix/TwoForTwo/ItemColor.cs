/*
 * Wraps one Unity Color in a serializable struct, which TemplateItem uses for its graphic colors.
 */
using System;
using UnityEngine;

namespace PririRix.TwoForTwo
{
    [Serializable]
    public struct ItemColor
    {
        public Color Color;
        public ItemColor(Color color)
        {
            Color = color;
        }
    }
}
