/*
 * Plays a touch sound on a tap and sends RemoveRaidInfo to the owner given to Initialize; without
 * an owner only the sound plays.
 */
using UnityEngine;

public class RemoveAllItem : MonoBehaviour
{
    private GameObject _owner;

    void Start()
    {
    }

    void Update()
    {
    }

    public void Initialize( GameObject owner )
    {
        _owner = owner;
    }

    public void OnTapRemoveAll()
    {
        SoundManager.GetSePlayer().PlaySE( "SE_TOUCH" );

        if( _owner != null )
        {
            _owner.SendMessage( "RemoveRaidInfo" );
        }
    }
}
