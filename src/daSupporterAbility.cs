/*
 * Stores supporter ability definitions and looks them up by ability_id with a binary search.
 * daSupporterAbility_J copies a deserialized array into new supAbilityParameter objects. SortList
 * orders them using this class as the comparer, and get depends on that order, so SortList must
 * run after abilityList is filled and before any lookup.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// サポーターデータ.
/// </summary>
public class daSupporterAbility  : IComparer<supAbilityParameter>
{
	public supAbilityParameter[] abilityList = null;

	/// <summary>
	/// OverRide_ICompareItem.Compare for sort
	/// </summary>
	/// <returns>The compare.</returns>
	int IComparer<supAbilityParameter>.Compare(supAbilityParameter x, supAbilityParameter y)
	{
		// Orders by ability_id ascending; Sort and BinarySearch both use it, so they agree on the
		// order.
		return x.ability_id.CompareTo(y.ability_id);
	}

	/// <summary>
	/// One reused search key; get locks on it because each lookup overwrites its ability_id.
	/// </summary>
	supAbilityParameter _SearchObject = new supAbilityParameter();

	public void clear()
	{
		abilityList = null;
	}

	/// <summary>
	/// Gets the info.
	/// </summary>
	/// <returns>The info.</returns>
	/// <param name="id">Identifier.</param>
	public supAbilityParameter get(int id )
	{
		if ( abilityList == null )
			return null;

		lock ( _SearchObject )
		{
			// The id is set inside the lock so that two get calls cannot change the key in the
			// middle of a search.
			_SearchObject.ability_id = id;

			//バイナリサーチ
			int iRet = Array.BinarySearch(this.abilityList, _SearchObject, this);

			//該当のサポーターがいた?
			if ( iRet >= 0 )
			{
				// BinarySearch returns a non-negative index only on an exact id match; with
				// duplicate ids, any one of them may be returned.
				return this.abilityList[iRet];
			}
		}

		return null;
	}

	/// <summary>
	/// Sorts this instance.
	/// </summary>
	public void SortList()
	{
		// Sorts in place by ability_id; abilityList must not be null.
		Array.Sort(this.abilityList, this);
	}
}
public class supAbilityParameter_J
{
	public int ability_id;
	public string name = string.Empty;
	public string text = string.Empty;
	public SUP_ABILITY_TYPE ability;
	public float param0;
	public float param1;
	public float param2;
	public float param3;
	public float param4;
	public float param5;
	public float param6;
	public int iParam0;
	public long flag;
	public int abi0; // abilityIDへ修正済み
	public int abi1; // abilityIDへ修正済み
	public int abi2; // abilityIDへ修正済み
	public int abi3; // abilityIDへ修正済み

	public void ToObject(supAbilityParameter obj)
	{
		obj.ability_id = this.ability_id;
		obj.name = this.name;
		obj.text = this.text;
		obj.ability = this.ability;
		obj.param0 = this.param0;
		obj.param1 = this.param1;
		obj.param2 = this.param2;
		obj.param3 = this.param3;
		obj.param4 = this.param4;
		obj.param5 = this.param5;
		obj.param6 = this.param6;
		obj.iParam0 = this.iParam0;
		obj.flag = this.flag;
		obj.abi0 = this.abi0;
		obj.abi1 = this.abi1;
		obj.abi2 = this.abi2;
		obj.abi3 = this.abi3;
	}
}
public class daSupporterAbility_J
{
	public supAbilityParameter_J[] supporterskill;
	
	public void ToObject(daSupporterAbility obj)
	{
		// A missing supporterskill array leaves obj.abilityList unchanged; otherwise the list is
		// replaced with new, unsorted entries.
		if(this.supporterskill == null) return;
		obj.abilityList = new supAbilityParameter[this.supporterskill.Length];
		for (int i=0; i<this.supporterskill.Length; i++)
		{
			obj.abilityList[i] = new supAbilityParameter();
			this.supporterskill[i].ToObject(obj.abilityList[i]);
		}
	}
}
