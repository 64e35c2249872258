/*
 * Keeps this object at a target Transform's position plus an offset every frame, removing this
 * component once the target is gone.
 */
using UnityEngine;

public class HomingEffect3 : MonoBehaviour {
    Transform _myTransform = null;
    Transform _targetTransform = null;
    Vector3 _Offset = Vector3.zero;

	public void Awake()
	{
        _myTransform = transform;
	}

    public void init( Transform obj, Vector3 offset )
    {
        _targetTransform = obj;
        _Offset = offset;
    }
    public void Update()
    {
        if (_targetTransform == null)
        {
            // Destroy(this) removes only this component, not the GameObject.
            Destroy(this);
        }
        else
        {
            Vector3 pos = _targetTransform.position + _Offset;
            _myTransform.position = pos;
        }
       

    }
	
}
