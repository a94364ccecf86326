/*
 * Laser projectile that plays its shot sound in Start. It hooks OnDamage into its Damagable's
 * callback list and passes damageAmt on as outgoing damage. When damage brings health to zero or
 * below, OnDamage spawns an explosion turned along the flight direction and destroys the shot.
 * Update spawns the effect at its prefab defaults when health is below zero. The callback is
 * removed again when the shot is pooled or destroyed.
 */
using UnityEngine;

public class HeroSingleShot : LaserProjectile
{
    public AudioClip _shotClip;
    public AudioClip _blowupClip;
    AudioSource _shotAudio;
    public GameObject _explodeEffect;
    public Damagable _damagable;
    // Use this for initialization
    void Start()
    {
        if (_shotAudio == null)
        {
            _shotAudio = gameObject.AddComponent<AudioSource>();
        }
        // Start adds this subscription, and OnPooled and OnDestroy take it off.
        _damagable.DamageCallback.Add(OnDamage);
        // The Damagable deals this projectile's damageAmt to whatever it hits.
        _damagable.outDamageAmount = damageAmt;

        DarkTonic.MasterAudio.MasterAudio.PlaySound(_shotClip.name);

    }

    // Update is called once per frame
    void Update()
    {
        if (_damagable.Health < 0)
        {
            GameObject.Instantiate(_explodeEffect);
            Destroy(gameObject);
        }
    }

    private void OnDamage(float health)
    {
        if (_damagable.Health <= 0)
        {
            if (_explodeEffect)
            {
                Vector3 pos = transform.position;
                pos.z = LayerManager._5;

                GameObject instance = (GameObject)Instantiate(_explodeEffect, pos, _explodeEffect.transform.rotation);
                // Turns the effect so its up axis points along the shot's travel.
                instance.transform.up = transform.forward;
            }
            Destroy(gameObject);
            // The destroy waits for the frame's end; Update must not blow the shot up again.
            enabled = false;
        }

    }

    void OnPooled()
    {
        // Stops the Damagable from calling into this shot while it sits in the pool.
        _damagable.DamageCallback.Remove(OnDamage);
    }

    void OnDestroy()
    {
        _damagable.DamageCallback.Remove(OnDamage);

    }



}
