/*
 * Missile that moves along a polyline at constant speed, one segment between two points at a time.
 * SetPath or SetPathNormal must supply at least two points before its first FixedUpdate. Start
 * adds one to the HeroAIManager missile count, and OnDestroy takes it off again. The missile
 * explodes and removes itself when its health hits zero, when it reaches the path end, or when it
 * hits a Damagable while its own collision type is DISABLE. It is also removed, without an
 * explosion, when it leaves view. Hitting a mothership disables its ports and spawns effects on
 * the mothership and on each ported minion.
 */
using UnityEngine;
using DarkTonic.MasterAudio;

public class HeroMissile : Deployable
{
    public float speed = 300.0f;
    /// <summary>
    /// -1 means no segment has been set up yet; after setup it holds the index of toNode.
    /// </summary>
    private int currentPathIndex = -1;
    private Vector3[] reversePath;        // The calculated world points along the reverse of the path.
    private Vector3 fromNode, toNode;                   // The two nodes that we are between on the path..
    /// <summary>
    /// Segment length divided by speed, e.g. 600 units at 300 takes 2 seconds.
    /// </summary>
    private float timeToTake;                           // The time that we will take to travel along the current path section
    private float timer;                                // The amount of time that has elapsed simee starting the current section
    private Vector3 newForward;                         // Which way the view should be facing.
    public AudioClip _fireClip;
    public AudioSource _audioSource;
    public GameObject missileEffectPrefab;
    public GameObject missileExplosionPrefab;
    Damagable _damagable;

    // Use this for initialization
    void Start()
    {
        if (_audioSource == null)
        {
            _audioSource = gameObject.AddComponent<AudioSource>();
        }
        MasterAudio.PlaySound(_fireClip.name);

        _damagable = GetComponent<Damagable>();

        _aiManager = GameObject.Find("_MinesAndShields").GetComponent<HeroAIManager>();
        _aiManager.AddMissile(1);
    }

    public void SetPath(Path2 p, Vector3 start)
    {
        reversePath = p.GetPointsReversed(start);
    }

    public void SetPathNormal(Vector3[] points)
    {
        // The array is kept by reference, so later changes to it affect the flight.
        reversePath = points;
    }


    void Update()
    {
        if (_damagable.Health <= 0)
        {
            //Instantiate explosion
            if (missileExplosionPrefab != null)
            {
                Vector3 pos = transform.position;
                // Places the explosion at LayerManager's depth rather than at the missile's own z.
                pos.z = LayerManager._5;

                Instantiate(missileExplosionPrefab, pos, missileExplosionPrefab.transform.rotation);
            }
            MasterAudio.PlaySound(_damagable._destroySound.name);
            Destroy(gameObject);
        }
    }
    protected virtual void FixedUpdate()
    {

        // First step: take points 0 and 1 as the segment. With three points, the index ends at 1;
        // the next switch moves to 1→2 with index 2; the switch after that finds 3 not below 3 and
        // explodes.
        if (currentPathIndex == -1)
        {
            currentPathIndex++;
            fromNode = reversePath[currentPathIndex];
            toNode = reversePath[currentPathIndex + 1];
            currentPathIndex++;

            float distance = Vector3.Distance(fromNode, toNode);
            timeToTake = distance / speed;
            
            newForward = ( toNode - fromNode).normalized;
        }

        // The check is strictly greater, and any overshoot is dropped when the timer resets to
        // zero.
        if (timer > timeToTake)
        {
            fromNode = reversePath[currentPathIndex];
            if (currentPathIndex + 1 < reversePath.Length)
            {
                toNode = reversePath[currentPathIndex + 1];
                currentPathIndex++;

                newForward = ( toNode - fromNode).normalized;

                float distance = Vector3.Distance(fromNode, toNode);
                timeToTake = distance / speed;
                timer = 0;
            }
            else
            {
                if (missileExplosionPrefab != null)
                {
                    Instantiate(missileExplosionPrefab, transform.position, missileExplosionPrefab.transform.rotation);
                }
                MasterAudio.PlaySound(_damagable._destroySound.name);
                Destroy(gameObject);
                // The destroy waits for the frame's end; later fixed steps must not explode it again.
                enabled = false;
            }
        }

        if (reversePath != null && reversePath.Length > 0)
        {
            // Lerp clamps t to 0..1, so once timer passes timeToTake the missile rests on toNode
            // until the next switch.
            GetComponent<Rigidbody>().MovePosition(Vector3.Lerp(fromNode, toNode, timer / timeToTake));

            transform.forward = newForward;

            // The timer advances after the move, so the first step of each segment places the
            // missile exactly on fromNode.
            timer += Time.fixedDeltaTime;
        }
    }



    void OnCollisionEnter(Collision c)
    {
        Damagable damagable = c.gameObject.GetComponent<Damagable>();
        
        // Only a missile whose own Damagable is set to DISABLE reacts here; otherwise collisions
        // are ignored in this method.
        if (damagable != null && _damagable.collisionType == Damagable.COLLISION_TYPE.DISABLE)
        {
            MothershipVehicle mothership = damagable.GetComponent<MothershipVehicle>();
            if (mothership != null)
            {
                mothership.EnablePorts(false, MothershipVehicle.PortStatus.DISABLED);

                Vector3 pos = mothership.transform.position;
                Instantiate(missileEffectPrefab, new Vector3(pos.x,pos.y,LayerManager._3_5), missileEffectPrefab.transform.rotation);

                foreach(Port port in mothership.ports)
                {
                    if(port.portedMinion != null)
                    {
                        Vector3 minionPos = port.portedMinion.transform.position;

                        // Each ported minion gets its own effect, parented so it moves with the
                        // minion, shown at double scale for 3 seconds.
                        GameObject effect = (GameObject)Instantiate(missileEffectPrefab, new Vector3(minionPos.x,minionPos.y,LayerManager._3_5), missileEffectPrefab.transform.rotation);
                        effect.transform.parent = port.portedMinion.transform;
                        effect.GetComponent<exSprite>().scale = new Vector2(2, 2);
                        effect.GetComponent<EffectTime>().playDuration = 3.0f;
                    }
                }

            }

            if (missileExplosionPrefab != null)
            {
                Instantiate(missileExplosionPrefab, transform.position, missileExplosionPrefab.transform.rotation);
            }
            MasterAudio.PlaySound(_damagable._destroySound.name);
            Destroy(gameObject);
        }
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        // Balances the AddMissile(1) in Start, whatever path led to destruction.
        _aiManager.AddMissile(-1);
    }

    public void OnBecameInvisible()
    {
        // Leaving view removes the missile with no explosion or sound.
        Destroy(gameObject);
    }

}
