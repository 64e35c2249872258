/*
 * Holds one effect table row as a ScriptableObject; SetData fills seven fields by position in
 * _dataType order, and Clone returns a shallow memberwise copy that shares its strings.
 */
using System;
using UnityEngine;

public class EffectList : ScriptableObject, ICloneable
{
	public int _id;
	public string _attack;
	public string _arrow;
	public string _magic;
	public int _special;
	public string _breath;
	public string _bomb;
	
	public static readonly int _dataSize   = 2;
    public static readonly string[] _dataType = {"INT", "STRING", "STRING", "STRING", "INT", "STRING", "STRING"};

	
    object ICloneable.Clone()
    {
        return this.Clone();
    }

    public EffectList Clone()
    {
        return (EffectList)this.MemberwiseClone();
    }

    public void SetData(object[] data)
    {
        // Each cast throws InvalidCastException if an element's boxed type differs from its
        // _dataType entry.
        _id = (int)data[0];
        _attack = (string)data[1];
        _arrow = (string)data[2];
        _magic = (string)data[3];
        _special = (int)data[4];
        _breath = (string)data[5];
        _bomb = (string)data[6];

    }
}
