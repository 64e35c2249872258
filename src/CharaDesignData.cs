/*
 * Holds one character design row as a Unity ScriptableObject; SetData fills its three fields by
 * position, casting each element in the INT, STRING, INT order that _dataType lists.
 */
using System;
using UnityEngine;

public class CharaDesignData : ScriptableObject, ICloneable
{
	public int _cid;
	public string _modelFile;
	public int _spriteID;
	
	public static readonly int _dataSize   = 60;
    public static readonly string[] _dataType = {"INT", "STRING", "INT"};
	
    object ICloneable.Clone()
    {
        return this.Clone();
    }

    public CharaDesignData Clone()
    {
        return (CharaDesignData)this.MemberwiseClone();
    }

    public void SetData(object[] data)
    {
        _cid = (int)data[0];
        _modelFile = (string)data[1];
        _spriteID = (int)data[2];

    }
}
