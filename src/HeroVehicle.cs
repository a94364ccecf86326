/*
 * Drives a hero unit: it tracks health, plays movement animations and passes AI directives to its
 * directive packs. Awake caches the damage component and sprites, and looks up an AI manager by
 * object name; when that manager exists, the hero takes its middle node and gets a fixed z depth.
 * Start sets max health from the config, broadcasts the scaled health, subscribes to damage and
 * gives each child DirectivePack a reference to this hero. Each frame, Update builds the animation
 * name and detects death once. Directives are offered to the enabled packs in order until one
 * handles them.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using System.Text;

public class HeroVehicle : Vehicle 
{
	public string animationPrefix = string.Empty;
	
	public GameObject missileProjectile;
	public GameObject muzzlePoint;
	public GameObject explosionPrefab;
	public AudioClip _spawnClip;
	
	private exSpriteAnimation _anim;
	private exSprite _sprite;
	private exSprite[] _sprites;

	private HeroAIManager _aiManager;
	
	public HeroConfig _config;
	public DirectivePack[] _directivePacks;
	
	public SpatialNode _currentNode;
	
	public float moveDirection = 0.0f;
	public bool preventMovementAnimations = false;
	public bool effectivelyDead = false;
	
	private bool bulletHellHero = false;
	
	private void Awake()
	{
		GameObject aimanager = GameObject.Find("_MinesAndShields");
		_aiManager = aimanager != null ? aimanager.GetComponent<HeroAIManager>() : null;
		
		_damagable = GetComponent<Damagable>();
		_anim = GetComponentInChildren<exSpriteAnimation>();
		_sprite = GetComponentInChildren<exSprite>();
		_sprites = GetComponentsInChildren<exSprite>();
		
		if(_aiManager != null)
		{
			_currentNode = _aiManager.MiddleHeroNode();	
		}
		
		if(_aiManager != null)
		{
			Vector3 newPos = this.transform.position;
			newPos.z = LayerManager._3;
			this.transform.position = newPos;
		}
	}
	
	void Start () 
	{
		if(_config != null)
		{
			_damagable.SetMaxHealth(_config.getFloat("health"));
		}
		// The broadcast value is health divided by 50, so 250 health sends 5.0; OnDamageCallback
		// uses the same scaling.
		Messenger.Broadcast("OnHeroHealthCountChange", _damagable.Health / 50.0f, 10.0f, true);
		_damagable.DamageCallback.Add(OnDamageCallback);
		_directivePacks = GetComponentsInChildren<DirectivePack>();
		foreach(DirectivePack pack in _directivePacks)
		{
			pack.SetHero(this);
		}
		
		if(_config != null)
		{
			bulletHellHero = _config.getBool("bossBattle");
			
			
			// Tutorial heroes get an empty pack array, so HandleDirective returns UNHANDLED and
			// OnHeroReady and OnHeroWin notify no pack, even though SetHero already ran on them.
			if(IsTutorialHero())
			{
				_sprite.HFlip();
				_directivePacks = new DirectivePack[0];
			}
		}
	}
	
	private void OnDamageCallback(float amt)
	{
		Messenger.Broadcast("OnHeroHealthCountChange", _damagable.Health / 50.0f, 10.0f, false);
		StartCoroutine(FlashDamage(0.1f));
	}
	
	/// <summary>
	/// Tints every child sprite green on each frame until the duration has passed, then resets them
	/// to white; each hit starts its own coroutine.
	/// </summary>
	private IEnumerator FlashDamage(float duration)
	{
		float elapsed = 0.0f;
		while(elapsed < duration)
		{
			for(int i=0; i<_sprites.Length; i++)
			{
				_sprites[i].color = Color.green;
			}
			elapsed += Time.deltaTime;
			yield return null;
		}
		for(int i=0; i<_sprites.Length; i++)
		{
			_sprites[i].color = Color.white;
		}
		
	}
	
	void Update()
	{
		// The name is prefix, then an optional "Bullethell", then a movement suffix: prefix "Hero"
		// in a boss battle with moveDirection -1 gives "HeroBullethellMoveUp".
		StringBuilder builder = new StringBuilder(animationPrefix);
		
		if(bulletHellHero)
			builder.Append("Bullethell");
		
		if(_anim != null && !preventMovementAnimations)
		{
			if(moveDirection < 0.0f)
				builder.Append("MoveUp");
			else if(moveDirection > 0.0f)
				builder.Append("MoveDown");
			else
				builder.Append("Stop");
			
			string animName = builder.ToString();
			// The IsPlaying check keeps the clip from restarting every frame.
			if(!_anim.IsPlaying(animName))
				_anim.Play(animName);
		}
		
		// effectivelyDead latches, so this block runs only once; the object stays alive until
		// DestroyForReal is called.
		if(_damagable.Health <= 0.0f && effectivelyDead == false)
		{			
			effectivelyDead = true;
			
			if(_aiManager != null)
			{
				_aiManager.SetVehicle(null);
			}
			
			if(!GameState.Instance.DidQuitApplication())
			{
				Messenger.Broadcast("OnHeroDie", this.transform.position, this);	
			}				
		}
	}
	
	/// <summary>
	/// Boss-battle heroes are neither exploded nor destroyed by this call.
	/// </summary>
	public void DestroyForReal()
	{
		if(!bulletHellHero)
		{
			if(explosionPrefab != null)
			{
				Instantiate(explosionPrefab, this.transform.position, explosionPrefab.transform.rotation);
			}
			Destroy(this.gameObject);
		}
	}
	
	public void OnHeroReady()
	{
		foreach(DirectivePack pack in _directivePacks)
		{
			pack.OnHeroReady();
		}
		_aiManager.PushAIDirective();
	}
	
	public void OnHeroWin()
	{
		foreach(DirectivePack pack in _directivePacks)
		{
			pack.OnHeroWin();
		}
	}
	
	public void ClearDirectives()
	{
		_config.directives = new string[0];
	}
	
	/// <summary>
	/// The first enabled pack that returns anything other than UNHANDLED wins; order follows
	/// GetComponentsInChildren.
	/// </summary>
	public HeroAIManager.DirectiveState HandleDirective(AIDirective directive)
	{
		foreach(DirectivePack pack in _directivePacks)
		{
			if(pack.enabled)
			{
				HeroAIManager.DirectiveState state = pack.handleDirective(directive);
				if(state != HeroAIManager.DirectiveState.UNHANDLED)
					return state;
			}
		}
		
		return HeroAIManager.DirectiveState.UNHANDLED;
	}
	
	public exSpriteAnimation GetAnimation()
	{
		return _anim;
	}

	public override Damagable GetDamagable()
	{
		return _damagable;	
	}
	
	/// <summary>
	/// Keeps node occupancy two-way by vacating the old node before claiming the new one; passing
	/// null only vacates.
	/// </summary>
	public void UpdateCurrentNode(SpatialNode newNode)
	{
		if(_currentNode != null)
		{
			_currentNode._object = null;	
		}
		
		_currentNode = newNode;
		if(newNode != null)
		{
			newNode._object = this;
		}
	}
	
	void OnPooled()
	{
		_damagable.DamageCallback.Remove(OnDamageCallback);
	}
	
	private bool IsTutorialHero()
	{
		return _config.GetHeroId().Contains("tutorial");
	}
	
	/// <summary>
	/// Unsubscribes the damage callback so the Damagable no longer calls into a destroyed hero.
	/// </summary>
	void OnDestroy()
	{
		OnPooled();
	}
}
