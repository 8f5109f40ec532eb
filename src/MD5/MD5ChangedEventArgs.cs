/*
 * Wraps a byte buffer as event data, and MD5ChangedEventArgs also carries a given hash string.
 * Each constructor copies the input into a new array, so later writes to the caller's array don't
 * reach NewData. A null argument throws when its Length is read.
 */
using System;
using UnityEngine;

namespace MD5
{
    public class MD5ChangingEventArgs : EventArgs
    {
        /// <summary>
        ///  Makes a deep copy
        /// </summary>
        public MD5ChangingEventArgs(byte[] data)
        {
            byte[] temp = new byte[data.Length];
            for (int i = 0; i < data.Length; i++)
                temp[i] = data[i];
            NewData = temp;
        }
        public MD5ChangingEventArgs(string data)
        {
            byte[] temp = new byte[data.Length];

            for (int i = 0; i < data.Length; i++)
                temp[i] = (byte)data[i];
            NewData = temp;
        }
        public readonly byte[] NewData;
    }
    public class MD5ChangedEventArgs : EventArgs
    {
        /// <summary>
        ///  Makes a deep copy
        /// </summary>
        public MD5ChangedEventArgs(byte[] data, string HashedValue)
        {
            byte[] temp = new byte[data.Length];
            for (int i = 0; i < data.Length; i++)
                temp[i] = data[i];
            NewData = temp;
            FingerPrint = HashedValue;
        }
        public MD5ChangedEventArgs(string data, string HashedValue)
        {
            byte[] temp = new byte[data.Length];

            for (int i = 0; i < data.Length; i++)
                temp[i] = (byte)data[i];
            NewData = temp;
            FingerPrint = HashedValue;
        }
        public readonly byte[] NewData;
        public readonly string FingerPrint;
    }
}
