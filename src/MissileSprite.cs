/*
 * Forwards the child sprite's loss of visibility to HeroMissile or HeroTeleportMissile on the
 * parent. If both are present, both are told.
 */
using UnityEngine;

public class MissileSprite : MonoBehaviour
{
	private HeroMissile _missile;
	private HeroTeleportMissile _teleportMissile;
	
	void Awake()
	{
		_missile = gameObject.transform.parent.GetComponent<HeroMissile>();
		_teleportMissile = gameObject.transform.parent.GetComponent<HeroTeleportMissile>();
	}
	
	void OnBecameInvisible() 
	{
		if (_missile != null)
		{
			_missile.OnBecameInvisible();
		}
		if (_teleportMissile != null)
		{
			_teleportMissile.OnBecameInvisible();
		}
	}
}
