using System;
using UnityEngine;

namespace Assets.Scripts.Tallerel.Items
{
    /// <summary>
    /// A named amount of goods, set in the inspector with its starting value and kept in
    /// PlayerPrefs under its name.
    /// </summary>
    [Serializable]
    public class TypicalGoods
    {
        private const string KeyPrefix = "GOODS_";

        [SerializeField] private string name;
        [SerializeField] private int defaultValue;
        private int currentValue;

        public string Name { get { return name; } }

        public int Value { set { currentValue = value; } }

        public void Load()
        {
            currentValue = PlayerPrefs.GetInt(KeyPrefix + name, defaultValue);
        }

        public void Save()
        {
            PlayerPrefs.SetInt(KeyPrefix + name, currentValue);
        }

        public void ResetCurrentValuse()
        {
            currentValue = defaultValue;
        }
    }
}
