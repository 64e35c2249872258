/*
 * Holds the map layout of one area parsed from JSON: the texture name, size, scale, landmarks and
 * the paths between them. CreateAreaInfo reads only the first entry under the AreaMapInfo key.
 * Until that succeeds, or after DeleteInfo, every getter returns a neutral value: an empty name,
 * zero vectors, unit scale or a count of 0. Path lookups return the position of the path's start
 * landmark and pass the length and rotation out.
 */
using System.Collections.Generic;
using MiniJSON;
using UnityEngine;

public class AreaMapInfo
{
	public AreaMapInfo()
	{
		this._currentID = -1;
		this._currentInfo = null;
		this._currentInfo = null;
	}

	public void CreateAreaInfo(int areaID, string jsonData)
	{
		Dictionary<string, object> dictionary = Json.Deserialize(jsonData) as Dictionary<string, object>;
		// JSON without this key leaves the earlier data in place.
		if (!dictionary.ContainsKey("AreaMapInfo"))
		{
			return;
		}
		List<object> list = dictionary["AreaMapInfo"] as List<object>;
		// The loop breaks after the first element. An empty list leaves the current data
		// unchanged, and any further entries are ignored.
		for (int i = 0; i < list.Count; i++)
		{
			object value = list[i];
			Dictionary<string, object> json = value as Dictionary<string, object>;
			this._currentInfo = new AreaMapInfo.AreaInfo();
			Json.ToObject(this._currentInfo, json);
			// The area ID is set only after the record has been filled.
			this._currentID = areaID;
			break;
		}
	}

	public void DeleteInfo()
	{
		this._currentInfo = null;
		this._currentID = -1;
	}

	public string GetMapTextureName()
	{
		if (this._currentID < 0 || this._currentInfo == null)
		{
			return string.Empty;
		}
		return this._currentInfo.maptex;
	}

	public Vector3 GetMapSize()
	{
		if (this._currentID < 0 || this._currentInfo == null)
		{
			return Vector3.zero;
		}
		return new Vector3(this._currentInfo.sizex, this._currentInfo.sizey, 1f);
	}

	public Vector3 GetMapScale()
	{
		if (this._currentID < 0 || this._currentInfo == null)
		{
			return Vector3.one;
		}
		return new Vector3(this._currentInfo.scalex, this._currentInfo.scaley, 1f);
	}

	public int GetLandmarkNum()
	{
		if (this._currentID < 0 || this._currentInfo == null)
		{
			return 0;
		}
		return this._currentInfo.landmarks.Length;
	}

	public Vector3 GetLandmarkPos(int id)
	{
		if (this._currentID < 0 || this._currentInfo == null)
		{
			return Vector3.zero;
		}
		LandmarkInfo[] landmarks = this._currentInfo.landmarks;
		// Linear search in which the first matching placeid wins. An unknown id returns the zero
		// vector, which cannot be told apart from a landmark at the origin.
		foreach (LandmarkInfo landmarkInfo in landmarks)
		{
			if (landmarkInfo.placeid == id)
			{
				return new Vector3(landmarkInfo.xpos, landmarkInfo.ypos, 0f);
			}
		}
		return Vector3.zero;
	}

	public int GetPathNum()
	{
		if (this._currentID < 0 || this._currentInfo == null)
		{
			return 0;
		}
		return this._currentInfo.path.Length;
	}

	public Vector3 GetPathInfo(int fromID, int toID, out float dist, out float rot)
	{
		dist = 0f;
		rot = 0f;
		if (this._currentID < 0 || this._currentInfo == null)
		{
			return Vector3.zero;
		}
		PathInfo[] path = this._currentInfo.path;
		// Paths are directed: only this exact from/to pair matches. The reverse pair finds nothing
		// and leaves dist and rot at 0.
		foreach (PathInfo pathInfo in path)
		{
			if (pathInfo.fromid == fromID && pathInfo.toid == toID)
			{
				dist = pathInfo.dist;
				rot = pathInfo.rot;
				return this.GetLandmarkPos(fromID);
			}
		}
		return Vector3.zero;
	}

	public Vector3 GetPathInfo(int idx, out float dist, out float rot, out int fromID, out int toID)
	{
		dist = 0f;
		rot = 0f;
		fromID = 0;
		toID = 0;
		// An idx at or past the path count returns zero for every output.
		if (this._currentID < 0 || this._currentInfo == null || idx >= this._currentInfo.path.Length)
		{
			return Vector3.zero;
		}
		PathInfo pathInfo = this._currentInfo.path[idx];
		dist = pathInfo.dist;
		rot = pathInfo.rot;
		fromID = pathInfo.fromid;
		toID = pathInfo.toid;
		return this.GetLandmarkPos(pathInfo.fromid);
	}

	private int _currentID;

	private AreaMapInfo.AreaInfo _currentInfo;

	/// <summary>
	/// Record filled from one AreaMapInfo JSON entry. sizex/sizey and scalex/scaley become the x
	/// and y of the size and scale vectors.
	/// </summary>
	public class AreaInfo
	{
		public int id;

		public string maptex;

		public float sizex;

		public float sizey;

		public float scalex;

		public float scaley;

		public LandmarkInfo[] landmarks;

		public PathInfo[] path;
	}
}
