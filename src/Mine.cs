/*
 * A deployable mine that slides from one node to another and explodes on its first collision.
 * OnCreate disables the collider and starts the move. AnimateMineRoutine locks the end node,
 * re-enables the collider after 0.3 s and calls OnFullyDeployed on arrival.
 */
using UnityEngine;
using System.Collections;
using DarkTonic.MasterAudio;

public class Mine : Deployable 
{
	private AudioSource _source;
	public AudioClip _deployClip;
	public AudioClip _DestroyClip;
	public AudioClip _grabClip;
	
	public GameObject explosionPrefab;
	
	public bool animating = true;
	
	void Start()
	{
		if (_source == null) 
		{
			_source = gameObject.AddComponent<AudioSource>();
		}
		
		MasterAudio.PlaySound(_deployClip.name);
	}
	
	public override void OnCreate(SpatialNode start, SpatialNode end)
	{					
		GetComponent<Collider>().enabled = false;
		GetComponent<Rigidbody>().MovePosition(start.transform.position);
		StartCoroutine(AnimateMineRoutine(start, end));
	}
	
	/// <summary>
	/// Lerps the position over 2 seconds, so elapsed 1 puts the mine halfway. The final
	/// MovePosition lands it exactly on the end node.
	/// </summary>
	IEnumerator AnimateMineRoutine(SpatialNode start, SpatialNode end)
	{
		float duration = 2;
		float elapsed = 0;
		_aiManager.AcquireNodeLock(end, this);
		while (elapsed < duration)
		{
			GetComponent<Rigidbody>().MovePosition(Vector3.Lerp(start.transform.position, end.transform.position, elapsed / duration));
			elapsed += Time.deltaTime;
			if (elapsed > 0.3f)
			{
				GetComponent<Collider>().enabled = true;
			}
			yield return null;
		}
		GetComponent<Rigidbody>().MovePosition(end.transform.position);
		OnFullyDeployed();
	}
	
	public override void OnFullyDeployed()
	{
		animating = false;
	}
	
	/// <summary>
	/// Any collision counts: a Damagable takes 100 damage, then the sound, explosion and
	/// self-destroy follow.
	/// </summary>
	void OnCollisionEnter(Collision c)
	{
		Damagable damagable = c.gameObject.GetComponent<Damagable>();
		if (damagable != null)
		{
			damagable.OnDamage(100, gameObject.layer);
		}
		
		MasterAudio.PlaySound(_DestroyClip.name);
		
		if(explosionPrefab)
		{
			Instantiate(explosionPrefab, gameObject.transform.position, explosionPrefab.transform.rotation);
		}
		
		Destroy(gameObject);
	}
	
	/// <summary>
	/// Also called by the child MineSprite.
	/// </summary>
	public void OnBecameInvisible() 
	{
		Destroy(gameObject);
	}
}
