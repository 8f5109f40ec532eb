/*
 * Keeps a serialized list of TypicalGoods entries, loading each one when the component wakes and
 * saving each one when it is disabled. Callers change or reset an entry by raising the public
 * event wrappers. Awake subscribes the handlers that apply those changes, so raised events alter
 * the list only after Awake has run.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using LitJson;

namespace Assets.Scripts.Tallerel.Items
{
    public class Goods : Singleton<Goods>
    {
        [SerializeField]
        private List<TypicalGoods> _typicalGoodsList;
        
        public delegate void SetGoodsAction(string id, int value);
        public event SetGoodsAction SetGoodsActionEvent;
        public delegate void ResetCurrentGoodsAction(string id);
        public event ResetCurrentGoodsAction ResetCurrentGoodsActionEvent;
        
        private void Awake()
        {
            foreach (TypicalGoods tg in _typicalGoodsList)
            {
                tg.Load();
            }
            
            SetGoodsActionEvent += SetValue;
            ResetCurrentGoodsActionEvent += ResetCurrentValue;
        }

        private void OnDisable()
        {
            foreach (TypicalGoods tg in _typicalGoodsList)
            {
                tg.Save();
            }
        }

        /// <summary>
        /// Matches by exact Name: every entry with that name gets the value, and an unknown id
        /// changes nothing.
        /// </summary>
        private void SetValue(string id, int value)
        {
            foreach (TypicalGoods tg in _typicalGoodsList)
            {
                if (tg.Name.Equals(id)) tg.Value = value;
            }
        }
        private void ResetCurrentValue(string id)
        {
            foreach (TypicalGoods tg in _typicalGoodsList)
            {
                if (tg.Name.Equals(id)) tg.ResetCurrentValuse();
            }
        }

        public void OnSetGoodsActionEvent(string id, int value)
        {
            if (SetGoodsActionEvent != null)
                SetGoodsActionEvent(id, value);
        }

        /// <summary>
        /// Raises the same event as the two-argument form with a fixed value of 5, so id "x" sets
        /// each entry named "x" to 5.
        /// </summary>
        public void OnSetGoodsActionEvent(string id)
        {
            if (SetGoodsActionEvent != null)
                SetGoodsActionEvent(id, 5);
        }

        public void OnResetCurrentGoodsActionEvent(string id)
        {
            if (ResetCurrentGoodsActionEvent != null)
                ResetCurrentGoodsActionEvent(id);
        }
    }
}
