/*
 * Holds one quest table row as a ScriptableObject; QuestManager.CreateQuestList fills it through
 * SetData with eight values typed as _dataType lists.
 */
using System;
using UnityEngine;



public class QuestList : ScriptableObject, ICloneable
{
	public int _id;
	public string _name;
	public int _place;
	public int _stepMax;
	public int _stamina;
	public int _difficulty;
	public int _type;
	public int _reqChara;
	
	/// <summary>
	/// QuestManager sizes its quest array with this value, so at most 27 quest rows are loaded.
	/// </summary>
	public static readonly int _dataSize   = 27;
    public static readonly string[] _dataType = {"INT", "STRING", "INT", "INT", "INT", "INT", "INT", "INT"};

	
    object ICloneable.Clone()
    {
        return this.Clone();
    }

    public QuestList Clone()
    {
        return (QuestList)this.MemberwiseClone();
    }

    public void SetData(object[] data)
    {
        _id = (int)data[0];
        _name = (string)data[1];
        _place = (int)data[2];
        _stepMax = (int)data[3];
        _stamina = (int)data[4];
        _difficulty = (int)data[5];
        _type = (int)data[6];
        _reqChara = (int)data[7];

    }
}
