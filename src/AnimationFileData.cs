/*
 * Keeps a serialized list of animation entries, each tying a name to a file, a motion path, a
 * default wrap mode and a length. setAnimationData appends rows, and the three getters scan the
 * list in order and return the first row whose name matches exactly.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class AnimationFileData : MonoBehaviour {

	[Serializable] public class cData
	{
		public WrapMode _bDefaultWrap = WrapMode.Default;
		public string _AnimName = string.Empty;
		public string _Filename = string.Empty;
		public string _MotionPath = string.Empty;
		public float _fLength = 0.0f;
	}

	[SerializeField]
	List<cData> _AnimationFileTable = new List<cData>();

    /// <summary>
    /// Appends without checking for an existing name, so a later duplicate is never returned by the
    /// getters, which stop at the first match.
    /// </summary>
    public void setAnimationData(string anim_name, string anim_file, string motion_path, WrapMode wrap, float length)
    {
        cData Data = new cData();
        Data._AnimName = anim_name;
        Data._Filename = anim_file;
        Data._MotionPath = motion_path;
        Data._bDefaultWrap = wrap;
        Data._fLength = length;
        _AnimationFileTable.Add(Data);
    }

    /// <summary>
    /// Returns null when no row matches, while the two string getters return an empty string
    /// instead.
    /// </summary>
    public cData getAnimationData(string anim_name)
    {
        foreach (cData data in _AnimationFileTable)
        {
            if (data._AnimName == anim_name)
            {
                return data;
            }
        }

        return null;
    }

    public string getAnimationFilename(string anim_name)
    {
        foreach (cData data in _AnimationFileTable)
        {
            if (data._AnimName == anim_name)
            {
                return data._Filename;
            }
        }

        return string.Empty;
    }

    public string getAnimationMotionPath(string anim_name)
    {
        foreach (cData data in _AnimationFileTable)
        {
            if (data._AnimName == anim_name)
            {
                return data._MotionPath;
            }
        }

        return string.Empty;
    }
}
