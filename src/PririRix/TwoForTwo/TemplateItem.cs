/*
 * Holds the display style for one tile number: its text color, graphic colors and sprites, read
 * through getters. Skin keeps an array of these and picks one by tile number.
 */
using PririRix.TwoForTwo;
using System;
using UnityEngine;

namespace PririRix.TwoForTwo
{
    [Serializable]
    public class TemplateItem
    {
        [SerializeField] private int number;
        [SerializeField] private Color textColor;
        [SerializeField] private ItemColor[] graphicColors;
        [SerializeField] private Sprite[] graphicSprites;


        public TemplateItem() { }
        /// <summary>
        /// Copies the field values; both arrays are shared by reference with the source, not
        /// duplicated.
        /// </summary>
        public TemplateItem(TemplateItem other)
        {
            this.number = other.number;
            this.textColor = other.textColor;
            this.graphicColors = other.graphicColors;
            this.graphicSprites = other.graphicSprites;
        }
        public TemplateItem(int number, Color textColor, ItemColor[] graphicColors, Sprite[] graphicSprites)
        {
            this.number = number;
            this.textColor = textColor;
            this.graphicColors = graphicColors;
            this.graphicSprites = graphicSprites;
        }
        public int Number { get { return number; } }
        public Color TextColor { get { return textColor; } }
        public ItemColor[] GraphicColors { get { return graphicColors; } }
        public Sprite[] GraphicSprites { get { return graphicSprites; } }
        /// <summary>
        /// Reads the first graphic color, so graphicColors must have at least one entry.
        /// </summary>
        public Color MainColor { get { return graphicColors[0].Color; } }
    }
}
