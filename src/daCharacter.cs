/*
 * Serializable data holders that copy themselves into runtime counterparts. daCharacter_J carries
 * four parameter arrays, and its ToObject allocates a matching target array for each non-empty
 * one, then has every element's own ToObject fill a freshly created target object. sameCharacter_J
 * copies its two IDs directly.
 */
using UnityEngine;
using System;

/// <summary>
/// 同キャラクター.
/// </summary>
[Serializable]
public class sameCharacter_J
{
    public int cid		= 0;				//キャラクターID
    public int src_cid  = 0;				//素材になるキャラクターのID

    /// <summary>
    /// Copies both IDs field by field into an existing object, so obj must be non-null.
    /// </summary>
    public void ToObject(sameCharacter obj)
    {
        obj.cid		= cid;
        obj.src_cid = src_cid;
    }
}

/// <summary>
/// キャラクターパラメータ.
/// </summary>
[Serializable]
public class daCharacter_J
{
    public charaParameter_J[]       charainfo;
    public charaReinParam_J[]       chararein;
    public charaLimitBreakParam_J[] charalb;				//限界突破レベル毎の、成長率レート、ステータス加算値
    public sameCharacter_J[]        samechara;

    /// <summary>
    /// A source array that is null or empty leaves the matching field on obj untouched, so any
    /// earlier value survives instead of being cleared. For example, with charainfo of length 3 and
    /// chararein null, only obj.charainfo is replaced, by a new 3-element array.
    /// </summary>
    public void ToObject(daCharacter obj)
    {
        if ((charainfo != null) && (charainfo.Length > 0))
        {
            // A new array is allocated rather than reused, so obj never shares this array instance
            // with the source.
            obj.charainfo = new charaParameter[charainfo.Length];
            for (int i = 0; i < charainfo.Length; i++)
            {
                obj.charainfo[i] = new charaParameter();
                this.charainfo[i].ToObject(obj.charainfo[i]);
            }
        }

        if ((chararein != null) && (chararein.Length > 0))
        {
            obj.chararein = new charaReinParam[chararein.Length];
            for (int i = 0; i < chararein.Length; i++)
            {
                obj.chararein[i] = new charaReinParam();
                this.chararein[i].ToObject(obj.chararein[i]);
            }
        }

        if ((charalb != null) && (charalb.Length > 0))
        {
            obj.charalb = new charaLimitBreakParam[charalb.Length];
            for (int i = 0; i < charalb.Length; i++)
            {
                obj.charalb[i] = new charaLimitBreakParam();
                this.charalb[i].ToObject(obj.charalb[i]);
            }
        }

        if ((samechara != null) && (samechara.Length > 0))
        {
            obj.samechara = new sameCharacter[samechara.Length];
            for (int i = 0; i < samechara.Length; i++)
            {
                obj.samechara[i] = new sameCharacter();
                this.samechara[i].ToObject(obj.samechara[i]);
            }
        }
    }
}
