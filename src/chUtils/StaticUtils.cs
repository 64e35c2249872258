/*
 * Pair holds a character with a float, and CompareFindList orders such pairs ascending by that
 * float, so sorting with the shared StaticCharaUtils instance puts the smallest value first.
 */
using UnityEngine;
using System.Collections.Generic;
using chUtils;



namespace chUtils {
	public struct Pair <K,V> {
	    private K chr;
	    private V len;

	    public Pair(K k, V v) {
	        this.chr = k;
	        this.len = v;
	    }

	    public K Chara {
	        get { return chr; }
	        set { this.chr = value; }
	    }

	    public V Length {
	        get { return len; }
	        set { this.len = value; }
	    }
	    
	};

	// compare with Vector3.magnitude
	public class CompareFindList : IComparer<	Pair<CharaBehavior, float>		>
	{
		// Call this function to compare
		public int Compare(	Pair<CharaBehavior, float>		x,	Pair<CharaBehavior, float>		y)
		{
			Pair<CharaBehavior, float> chr1 = x;
			Pair<CharaBehavior, float> chr2 = y;
			// Exact float equality returns 0, while NaN lengths return -1 whichever side they are
			// on.
			if (chr1.Length == chr2.Length){
				return 0;
			}
			else if (chr1.Length > chr2.Length){
				return 1;
			}
			else
			{
				return -1;
			}
		}

	}
}

public static class StaticCharaUtils {
	public static CompareFindList CompareFindListInstance = new CompareFindList();
}
