/*
 * Pairs an inspector-assigned GameObject with the side it comes from (left, right, top or bottom)
 * and a start position set in code.
 */
using System;
using UnityEngine;

namespace Assets.Scripts.Synonia.Data {
  [Serializable]
  public class UiShowObject {
    [SerializeField] private GameObject _gameObject;
    [SerializeField] private From _from;

    public enum From {
      Left = 0,
      Right = 1,
      Top = 2,
      Bot = 3
    }

    public GameObject GameObject => _gameObject;
    public From PositionFrom => _from;
    /// <summary>
    /// Unity does not serialize auto-properties, so this value is not saved with the object.
    /// </summary>
    public Vector3 StartPositionVector3 { get; set; }
  }
}
