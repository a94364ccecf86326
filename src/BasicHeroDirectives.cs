/*
 * Drives a basic hero. A per-frame poll fires the laser component in bursts while firing is
 * enabled. handleDirective turns each AI directive into a coroutine that moves the vehicle,
 * optionally spawns a mine, shield or missile, waits the directive's waitAfter seconds and then
 * calls the AI manager's PushAIDirective. OnHeroReady and OnHeroWin toggle canFire, which gates
 * the poll. Start reads laser damage and fire interval from the vehicle config, so SetHero must
 * have supplied the vehicle before then.
 */
using UnityEngine;
using System.Collections;

public class BasicHeroDirectives : DirectivePack
{
    public GameObject minePrefab;
    public GameObject shieldPrefab;
    public GameObject missileProjectile;
    public GameObject projectile;
    public LaserProjectile _laser;
    /// <summary>
    /// Shots fired in the current burst; Update stops firing once it reaches shotsPerWait and
    /// resets it after the cooldown.
    /// </summary>
    private int currentShotsPerWait = 0;
    public bool canFire = false;
    private float lastFireTime = 1.0f;
    private float waitBetweenFire = 1f;
    private int shotsPerWait = 1;

    void Start()
    {
        _laser = GetComponent<LaserProjectile>();
        if (_vehicle != null && _vehicle._config != null && _laser != null)
        {
            _laser.damageAmt = _vehicle._config.getFloat("small_projectile_damage");
            // Without a laser, vehicle or config, waitBetweenFire keeps its 1-second default.
            waitBetweenFire = _vehicle._config.getFloat("smallLaserFireRate");
        }
    }

    // rather than use an event delegate, we'll just poll here from Update
    void Update()
    {
        if (canFire && PrimaryDirectivePack && _laser != null)
        {
            // Burst cycle with shotsPerWait 1 and waitBetweenFire 0.5: a successful Fire sets the
            // count to 1 and the timer to 0. Later frames add deltaTime until the timer exceeds
            // 0.5, then the count resets and the next frame fires again. A failed Fire changes
            // neither value, so it simply retries next frame.
            if (currentShotsPerWait < shotsPerWait)
            {
                bool fired = _laser.Fire(_vehicle.GetComponent<Rigidbody>().velocity);
                if (fired)
                {
                    currentShotsPerWait++;
                    lastFireTime = 0f;
                }
            }
            else
            {
                lastFireTime += Time.deltaTime;
                if (lastFireTime > waitBetweenFire)
                {
                    currentShotsPerWait = 0;
                }
            }
        }
    }


    public override void OnHeroReady()
    {
        canFire = true;
    }

    public override void OnHeroWin()
    {
        canFire = false;
    }

    /// <summary>
    /// Returns HANDLED when a coroutine was started for the action, NEXT when the action is known
    /// but its slot limit is full, and UNHANDLED for any other action.
    /// </summary>
    public override HeroAIManager.DirectiveState handleDirective(AIDirective directive)
    {
        if (directive.action == "MOVE")
        {
            // The int overload of Random.Range excludes the upper bound, so the lane index is 0 to
            // 4.
            int slot = UnityEngine.Random.Range(0, 5);
            StartCoroutine(MoveToLane(slot, directive));
            return HeroAIManager.DirectiveState.HANDLED;
        }

        if (directive.action == "DEPLOY MINE")
        {
            // Mines count against used far slots: with maxMines 3, two used slots still deploy,
            // and three return NEXT.
            if (_aiManager.UsedFarSlots() < _vehicle._config.getInt("maxMines"))
            {
                StartCoroutine(DeployMine(directive));
                return HeroAIManager.DirectiveState.HANDLED;
            }
            return HeroAIManager.DirectiveState.NEXT;
        }

        if (directive.action == "DEPLOY SHIELD")
        {
            // Shields count against middle slots and maxShields in the same way.
            if (_aiManager.UsedMiddleSlots() < _vehicle._config.getInt("maxShields"))
            {
                StartCoroutine(DeployShield(directive));
                return HeroAIManager.DirectiveState.HANDLED;
            }
            return HeroAIManager.DirectiveState.NEXT;
        }

        if (directive.action == "FIRE MISSILE")
        {
            StartCoroutine(FireMissile(directive));
            return HeroAIManager.DirectiveState.HANDLED;
        }

        return HeroAIManager.DirectiveState.UNHANDLED;
    }

    /// <summary>
    /// Travel time is distance over moveSpeed, e.g. 6 units at speed 3 takes 2 seconds; after
    /// arriving it waits waitAfter seconds before calling PushAIDirective.
    /// </summary>
    protected IEnumerator MoveToLane(int slot, AIDirective directive)
    {
        HeroMovementNode node = _aiManager.GetHeroNodeForIndex(slot);

        Vector3 startPosition = _vehicle.transform.position;
        var startDistance = Vector3.Distance(startPosition, node.transform.position);
        float moveTime = startDistance / _vehicle._config.getFloat("moveSpeed");
        yield return StartCoroutine(MoveToLaneProper(node, moveTime));

        float waitfordirective = 0f;
        while (waitfordirective < directive.waitAfter)
        {
            waitfordirective += Time.deltaTime;
            yield return null;
        }
        _aiManager.PushAIDirective();
    }

    protected IEnumerator DeployMine(AIDirective directive)
    {
        // Index 0 is the node to drive to and index 1 the node handed to the mine; if movenode is
        // null nothing moves or spawns, but PushAIDirective is still called.
        SpatialNode[] openNodes = _aiManager.FindSpotForMine();
        SpatialNode movenode = openNodes[0];
        SpatialNode minenode = openNodes[1];

        if (_vehicle != null && movenode != null)
        {
            Vector3 startPosition = _vehicle.transform.position;
            var startDistance = Vector3.Distance(startPosition, movenode.transform.position);
            float moveTime = startDistance / _vehicle._config.getInt("moveSpeed");
            yield return StartCoroutine(MoveToLaneProper(movenode, moveTime));

            if (_vehicle != null)
            {
                // Spawned at the vehicle's arrival position with the prefab's own rotation, then
                // bound through the AI manager before OnCreate receives both nodes.
                GameObject instance = (GameObject)Instantiate(minePrefab, _vehicle.transform.position, minePrefab.transform.rotation);
                Mine mine = _aiManager.BindDeployable<Mine>(instance);
                mine.OnCreate(movenode, minenode);

                float waitfordirective = 0f;
                while (waitfordirective < directive.waitAfter)
                {
                    waitfordirective += Time.deltaTime;
                    yield return null;
                }
            }
        }

        // Runs whether or not a mine was placed, including when the vehicle vanished during the
        // move.
        _aiManager.PushAIDirective();
    }

    protected virtual IEnumerator DeployShield(AIDirective directive)
    {
        // A null result skips the move and spawn; otherwise index 0 is the drive target and index
        // 1 the node the shield animates to.
        SpatialNode[] openNodes = _aiManager.FindSpotForShield();

        if (_vehicle != null && openNodes != null)
        {
            SpatialNode movenode = openNodes[0];
            SpatialNode shieldnode = openNodes[1];

            Vector3 startPosition = _vehicle.transform.position;
            var startDistance = Vector3.Distance(startPosition, movenode.transform.position);
            float moveTime = startDistance / _vehicle._config.getInt("moveSpeed");
            yield return StartCoroutine(MoveToLaneProper(movenode, moveTime));

            if (_vehicle != null)
            {
                GameObject instance = (GameObject)Instantiate(shieldPrefab, _vehicle.transform.position, shieldPrefab.transform.rotation);
                Shield shield = _aiManager.BindDeployable<Shield>(instance);
                // The shield animates from the node the AI manager reports as the hero's current
                // node to the shield node.
                shield.AnimateShield(_aiManager.GetCurrentHeroNode(), shieldnode);

                float waitfordirective = 0f;
                while (waitfordirective < directive.waitAfter)
                {
                    waitfordirective += Time.deltaTime;
                    yield return null;
                }
            }
        }

        _aiManager.PushAIDirective();
    }

    /// <summary>
    /// Moves to a random lane, then launches a missile along four points: that lane node, the
    /// shield spot's second node, a free far node, and the mothership.
    /// </summary>
    private IEnumerator FireMissile(AIDirective directive)
    {
        int slot = UnityEngine.Random.Range(0, 5);
        HeroMovementNode movenode = _aiManager.GetHeroNodeForIndex(slot);
        SpatialNode[] spatialNode = _aiManager.FindSpotForShield();

        if (_vehicle != null && spatialNode != null)
        {
            SpatialNode shieldnode = spatialNode[1];
            SpatialNode minenode = _aiManager.GetFarNode(_aiManager.FindFreeFarSlot());

            Vector3 startPosition = _vehicle.transform.position;
            var startDistance = Vector3.Distance(startPosition, movenode.transform.position);
            float moveTime = startDistance / _vehicle._config.getInt("moveSpeed");

            yield return StartCoroutine(MoveToLaneProper(movenode, moveTime));

            // Without a mothership or a free far node no missile is spawned, but the wait and the
            // push still happen.
            if (_vehicle != null && _mothership != null && minenode != null) 
            {
                Vector3[] path = new Vector3[]
                {
                    movenode.transform.position,
                    shieldnode.transform.position,
                    minenode.transform.position,
                    _mothership.transform.position
                };

                // The missile starts at this component's transform rather than the vehicle's, and
                // takes its forward direction.
                GameObject instance = (GameObject)Instantiate(missileProjectile, this.transform.position, missileProjectile.transform.rotation);
                instance.transform.forward = this.transform.forward;
                HeroMissile missile = instance.GetComponent<HeroMissile>();
                missile.SetPathNormal(path);
            }
                
            float waitfordirective = 0f;
            while (waitfordirective < directive.waitAfter)
            {
                waitfordirective += Time.deltaTime;
                yield return null;
            }
        }

        _aiManager.PushAIDirective();
    }
}
