/*
 * Exposes five rank objects and an animation set on the component, plus lazily cached access to
 * its own GameObject and Transform.
 */
using UnityEngine;

public class RaceResultRank : MonoBehaviour
{
    public GameObject _rank1;
    public GameObject _rank2;
    public GameObject _rank3;
    public GameObject _rank4;
    public GameObject _rank5;
    public Animation _anim;

    private GameObject _cacheGameObject;
    public GameObject cacheGameObject
    {
        get
        {
            // Fetched on first access and reused afterwards; it is fetched again if the cached
            // reference compares equal to null.
            if (_cacheGameObject == null)
            {
                _cacheGameObject = gameObject;
            }
            return _cacheGameObject;
        }
    }

    private Transform _cacheTransform;
    public Transform cacheTransform
    {
        get
        {
            if (_cacheTransform == null)
            {
                _cacheTransform = transform;
            }
            return _cacheTransform;
        }
    }
}
