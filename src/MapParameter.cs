/*
 * Holds one map table row as a ScriptableObject; SetData unpacks nine positional values by casts
 * in _dataType order, two of them floats for the position, and Clone gives a shallow copy.
 */
using System;
using UnityEngine;

public class MapParameter : ScriptableObject, ICloneable {

	public int _id;
	public string _name;
	public int _iconType;
	public int _nullPos;
	public float _posX;
	public float _posY;
	public int _activeFlg;
	public string _enemyTbl;
	public string _detail;
	
	public static readonly int _dataSize   = 8;
    public static readonly string[] _dataType = {"INT", "STRING", "INT", "INT", "FLOAT", "FLOAT", "INT", "STRING", "STRING"};
	
    object ICloneable.Clone()
    {
        return this.Clone();
    }

    public MapParameter Clone()
    {
        return (MapParameter)this.MemberwiseClone();
    }

    public void SetData(object[] data)
    {
        _id = (int)data[0];
        _name = (string)data[1];
        _iconType = (int)data[2];
        _nullPos = (int)data[3];
        // data[4] and data[5] must be boxed floats; a boxed double or int here throws on unboxing.
        _posX = (float)data[4];
        _posY = (float)data[5];
        _activeFlg = (int)data[6];
        _enemyTbl = (string)data[7];
		_detail = (string)data[8];
    }
}
