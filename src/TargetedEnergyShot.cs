/*
 * Replaces a projectile with a drawn beam. Fire starts FirePhaser, whose line grows from the
 * muzzle to the target over 0.2 s; each frame a raycast along it stops any MinionPhysicsVehicle
 * path and passes maxHealth as damage to every Damagable found. The target then takes damageAmt,
 * the beam collapses, a tracer line is drawn full length and faded over 0.25 s, and an impact
 * sprite is placed on the Mothership-layer surface. The firing flag keeps one beam at a time;
 * OnDestroy frees both lines.
 */
using System.Collections;
using UnityEngine;
using Vectrosity;

public class TargetedEnergyShot : TargetedShot
{
    /// <summary>
    /// Layers swept by the growing beam's raycasts.
    /// </summary>
    public LayerMask hitLayers;
    public LayerMask proxyDamageLayer;

    //VECTROSITY
    public Material laserMat;
    public Material laserTracerMat;
    public GameObject muzzleFlash;
    public GameObject mothershipImpactPrefab;
    public GameObject minionImpactPrefab;
    private VectorLine shot;
    private VectorLine tracer;
    private bool firing = false;
    private Damagable _damagable;
    void Start()
    {
        if (_target != null)
        {
            _damagable = _target.GetComponent<Damagable>();
        }
    }

    public override bool Fire(Vector3 inheritedVelocity)
    {
        // Created on the first Fire even when no beam starts, with both points at this transform.
        if (shot == null)
        {
            shot = new VectorLine("phaser", new Vector3[] { transform.position, transform.position }, laserMat, 10f);
        }

        // Only one beam at a time, and only at a target; Fire returns false until the tracer fade
        // finishes.
        if (!firing && _target != null)
        {
            firing = true;
            StartCoroutine(FirePhaser());

            return true;
        }
        return false;
    }

    IEnumerator FirePhaser()
    {
        float duration = .2f;
        float elapsed = 0;

        //SFX - FIRE LASER
        DarkTonic.MasterAudio.MasterAudio.PlaySound("sci_laser");

        //FLASH
        Vector3 muzzlePos = _muzzlePoint.position;
        muzzlePos.z = LayerManager._5;
        GameObject flash = (GameObject)Instantiate(muzzleFlash, muzzlePos, muzzleFlash.transform.localRotation);
        // The flash is parented here, so it follows the shooter.
        flash.transform.parent = this.transform;

        while (elapsed < duration)
        {
            // At 0.1 s of 0.2 the end sits halfway from muzzle to target; muzzle and target are
            // re-read each frame, so the beam tracks both as they move.
            Vector3 end = Vector3.Lerp(_muzzlePoint.position, _target.position, elapsed / duration);
            float distance = Vector3.Distance(_muzzlePoint.position, end);

            shot.Resize(new Vector3[] { _muzzlePoint.position, end });
            shot.Draw3D();

            //RAYCAST & Damage to ANY
            RaycastHit[] hits = Physics.RaycastAll(_muzzlePoint.position, (end - _muzzlePoint.position).normalized, distance, hitLayers);

            // The same collider can be hit on several frames and is damaged each time.
            if (hits.Length > 0)
            {
                for(int i = 0; i < hits.Length; i++)
                {
                    RaycastHit hit = hits[i];

                    MinionPhysicsVehicle minion = hit.collider.GetComponent<MinionPhysicsVehicle>();
                    if (minion != null)
                    {
                        minion.StopFollowPath(true);
                    }

                    // GetComponentInParent searches the hit object and then its parents, so a
                    // child collider reaches the nearest Damagable.
                    Damagable dam = hit.collider.GetComponentInParent<Damagable>();
                    if (dam != null)
                    {
						//INSTANT KILL
						dam.OnDamage(dam.maxHealth, LayerMask.NameToLayer("HeroProjectile"));
                    }
                }
            }


            elapsed += Time.deltaTime;
            yield return null;
        }

        if (tracer == null)
        {
            tracer = new VectorLine("tracer", new Vector3[] { _muzzlePoint.position, _target.position }, laserTracerMat, 10f);
        }

        // The target itself takes only damageAmt, after the sweep; read now, as the target may have
        // been set or changed after Start.
        _damagable = _target.GetComponent<Damagable>();
        _damagable.OnDamage(damageAmt, LayerMask.NameToLayer("HeroProjectile"));
        shot.Resize(new Vector3[] { _muzzlePoint.position, _muzzlePoint.position });
        tracer.Resize(new Vector3[] { _muzzlePoint.position, _target.position });
        tracer.Draw3D();

        
        //IMPACT SPRITE
        RaycastHit surface;
        // The mask 1 << layer selects only the Mothership layer, so the impact lands on that
        // surface.
        Physics.Raycast(_muzzlePoint.position, (_target.position - _muzzlePoint.position).normalized, out surface, Mathf.Infinity, 1 << LayerMask.NameToLayer("Mothership"));
        Vector3 pos = surface.point;
        pos.z = LayerManager._3;
        GameObject impact = (GameObject)Instantiate(mothershipImpactPrefab, pos, mothershipImpactPrefab.transform.localRotation);


        impact.transform.right = -surface.normal;//Points back towards you

        float tracerDuration = .25f;
        float tracerElapsed = 0f;
        Material mat = tracer.vectorObject.GetComponent<Renderer>().material;
        float alphaStart = 1f;
        float alphaEnd = 0f;
        //TRACER DISAPPEAR
        while (tracerElapsed < tracerDuration)
        {
            Color c = mat.color;
            // Alpha falls linearly from 1 to 0: at 0.125 s it is 0.5.
            c.a = Mathf.Lerp(alphaStart, alphaEnd, tracerElapsed / tracerDuration);
            mat.color = c;

            tracerElapsed += Time.deltaTime;
            yield return null;
        }

        // The loop can stop before reaching 0, so alpha is set to 0 exactly.
        Color endColor = mat.color;
        endColor.a = alphaEnd;
        mat.color = endColor;

        // Clearing the flag lets the next Fire start a beam.
        firing = false;
    }

    void OnDestroy()
    {
        if (shot != null)
        {
            VectorLine.Destroy(ref shot);
        }

        if (tracer != null)
        {
            VectorLine.Destroy(ref tracer);
        }
    }
}
