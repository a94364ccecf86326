using UnityEngine;
using System.Collections;

/// <summary>
/// Missile that travels from a HERO node through a MID spot and a FAR spot to the
/// mothership, locking each node it moves into through the AI manager.
/// </summary>
public class HeroTeleportMissile : Deployable 
{
    private exSpriteAnimation _animation;
    private Damagable _damagable;
    public GameObject missileExplosionPrefab;
    public float speed = 300.0f;


    void Awake()
    {
        _damagable = GetComponent<Damagable>();
        _animation = GetComponentInChildren<exSpriteAnimation>();
    }


    void Start()
    {
        // Paired with the AddMissile(-1) in OnDestroy so the manager's missile count stays
        // balanced over the missile's life.
        _aiManager.AddMissile(1);
    }


    /// <summary>
    /// Only a start in HERO produces movement; from any other zone the coroutine ends after
    /// starting the animation.
    /// </summary>
    public IEnumerator FireMissile(SpatialNode startNode)
    {
        _animation.Play("TeleportMissile");


        // Looked up by name each call, so a scene object named exactly "Mothership" with a
        // SpatialNode must exist or this throws.
        SpatialNode mothershipNode = GameObject.Find("Mothership").GetComponent<SpatialNode>();

        //IF starting in HERO
        if(startNode.GetZone() == SpatialNode.SpatialNodeZone.HERO)
        {
            //Go to MID spaces
            SpatialNode mid1 = _aiManager.FindNodeInZone(SpatialNode.SpatialNodeZone.MID);
            // With no MID spot free the missile teleports out from its start node.
            if(mid1 == null)
                mid1 = startNode;
            yield return StartCoroutine (MoveFromTo(startNode, mid1));

            // A null second pick means no other MID spot was free, so the missile teleports out
            // from where it already is.
            SpatialNode mid2 = _aiManager.FindNodeInZone(SpatialNode.SpatialNodeZone.MID);

            //IF only 1 spot available, Mid1 and Mid2 will be the same
            if(mid2 == null)
                mid2 = mid1;

            //Teleport to Far
            SpatialNode far1 = _aiManager.FindNodeInZone(SpatialNode.SpatialNodeZone.FAR);
            // With no FAR spot free it teleports straight at the mothership.
            if(far1 == null)
                far1 = mothershipNode;
            yield return StartCoroutine (AnimateTeleport(mid2, far1));
            // Runs after the teleport has placed the missile on mid2, so the lerp starts from its
            // actual position.
            yield return StartCoroutine (MoveFromTo(mid2, far1));

            SpatialNode far2 = _aiManager.FindNodeInZone(SpatialNode.SpatialNodeZone.FAR);

            //IF only 1 spot available, Far1 and Far2 will be the same
            if(far2 == null)
                far2 = far1;

            //Teleport to Mothership
            yield return StartCoroutine (AnimateTeleport(far2, mothershipNode));
            yield return StartCoroutine (MoveFromTo(far2, mothershipNode));

        }

        yield return null;
    }



    private IEnumerator MoveFromTo(SpatialNode fromNode, SpatialNode toNode)
    {
        //Start and EndPos
        Vector3 startPos = fromNode.transform.position;
        Vector3 endPos = toNode.transform.position;

        //How far to actually travel
        float dist = Vector3.Distance(startPos, endPos);

        //How long it will take to travel
        float timeToTake = dist / speed;

        //Travel Time
        float timer = 0;


        //Grab New node
        _aiManager.ReleaseNodeLock(fromNode, this);
        // The old node is released before the new one is taken, so the missile holds at most one
        // lock from this step.
        _aiManager.AcquireNodeLock(toNode, this);


        //LOOK IN DIRECTION
        transform.forward = (endPos - startPos).normalized;


        // Travel time is distance over speed: 600 units at 300 gives 2 seconds. Zero distance
        // means the loop never runs.
        while(timer < timeToTake)
        {
            // MovePosition keeps the body moving through physics instead of jumping the transform.
            GetComponent<Rigidbody>().MovePosition(Vector3.Lerp(startPos, endPos, timer / timeToTake));

            // Timer stops short of 1, so the final frame may land just before endPos rather than
            // exactly on it.
            timer += Time.deltaTime;
            yield return null;
        }
    }


    private IEnumerator AnimateTeleport(SpatialNode teleportSpot, SpatialNode futureNode)
    {
        //LAUNCH
        _animation.Play("TeleportMissileOut");

        //TELEPORT STG
        GetComponent<Collider>().enabled = false;
        // Collider off and kinematic during the teleport so nothing hits or pushes the missile
        // while it is hidden.
        GetComponent<Rigidbody>().isKinematic = true;

        //LOCK TELEPORT SPOT
        _aiManager.AcquireNodeLock(teleportSpot, this);

        // Waits for the out animation to finish before moving, so the jump is hidden by it.
        while(_animation.IsPlaying())
        {
            yield return null;
        }

        //TELEPORT
        transform.position = teleportSpot.transform.position;
        //LOOK IN DIRECTION
        transform.forward = (futureNode.transform.position - transform.position ).normalized;



        //DETELEPORT
        _animation.Play("TeleportMissileIn");


        while(_animation.IsPlaying())
        {
            yield return null;
        }


        //DETELEPORT STG
        GetComponent<Collider>().enabled = true;
        // Physics comes back only after the in animation ends, so the missile can collide again
        // once visible.
        GetComponent<Rigidbody>().isKinematic = false;

        //FLY OFF
        _animation.Play("TeleportMissile");
    }


    void OnCollisionEnter(Collision c)
    {
        Damagable d = c.gameObject.GetComponent<Damagable>();
        if(d != null)
        {
            if (missileExplosionPrefab != null)
            {
                Instantiate(missileExplosionPrefab, transform.position, missileExplosionPrefab.transform.rotation);
            }
            // Plays this missile's own destroy sound, not the sound of what it hit.
            DarkTonic.MasterAudio.MasterAudio.PlaySound(_damagable._destroySound.name); //SFX - destroyed
            // Any object with a Damagable ends the missile; other collisions are ignored.
            Destroy(gameObject);
        }
    }

    protected override void OnDestroy() 
    {
        base.OnDestroy();
        // Balances the AddMissile(1) from Start.
        _aiManager.AddMissile(-1);
    }


    public void OnBecameInvisible()
    {
        // Leaving camera view removes the missile, which also runs OnDestroy and lowers the count.
        Destroy(gameObject);
    }
}
