/*
 * Cycles a UITexture through _tipsTexList, holding each image for its matching _tipsTimeList entry
 * and wrapping to the first after the last; Show restarts at image 0.
 */
using UnityEngine;

// ロード中のイラストアニメ

public class LoadingAnim : MonoBehaviour
{
  public UITexture _tipsTexture = null;

  public Texture[] _tipsTexList = null;

  public float[] _tipsTimeList = null;

	int _tipsTexId = 0;
	float _tipsTexCnt = 0;

	private Transform _myTransform;
	private GameObject _myGameObject;

	public GameObject cachedGameObject
	{
		get {
			return _myGameObject;
		}
	}

	public Transform cachedTransform
	{
		get {
			return _myTransform;
		}
	}

	public void Awake()
	{
		_myTransform = base.transform;
		_myGameObject = base.gameObject;
	}

	public void Update()
	{
		_tipsTexCnt += Time.deltaTime;

		// Both arrays share one index, so _tipsTimeList needs an entry for each texture. The
		// counter resets to 0, dropping any excess time.
		if (_tipsTexCnt > _tipsTimeList[ _tipsTexId ]) {
			_tipsTexId = (_tipsTexId + 1 <_tipsTexList.Length) ? _tipsTexId+1 : 0;
			_tipsTexture.mainTexture = _tipsTexList[ _tipsTexId ];
			_tipsTexCnt = 0;
		}
	}

	public void Show()
	{
		_tipsTexture.mainTexture = _tipsTexList[ 0 ];
		_tipsTexId = 0;
		_tipsTexCnt = 0;
	}
}
