/*
 * Drives a juggernaut hero. FixedUpdate polls an angled triple-shot laser whose side shots depend
 * on the two IK arms being retracted and empty. handleDirective starts coroutines for a charge
 * laser, turret mines, grabber arms and lane moves. canFire is shared: the charge laser clears it
 * while busy, the grabber wait restores it, and OnHeroReady/OnHeroWin toggle it. The charge laser,
 * turret mine and move coroutines end by calling PushAIDirective; the grabber wait does not.
 */
using UnityEngine;
using System.Collections;

public class JuggernautHeroDirectives : DirectivePack
{
    public GameObject laserMissilePrefab;
    public GameObject turretMinePrefab;
    private LaserMissile _laserMissile;
    public AudioClip chargeLaserBuildup;
    public AudioClip chargeLaserHitMothership;
    private AngledTripleShot _laser;
    public bool canFire = false;
    private int currentShotsPerWait = 0;
    public float waitBetweenFire = 1f;
    private float lastFireTime = 1.0f;
    private int shotsPerWait = 1;

    /// <summary>
    /// Set while a grabber deployment is in progress, so a second DEPLOY GRABBER deploys nothing
    /// until WaitForArms clears it.
    /// </summary>
    private bool deploying;
    private IKTest[] _ikArms;

    void Start()
    {
        _laser = GetComponent<AngledTripleShot>();
        if (_laser != null && _vehicle != null && _vehicle._config != null)
        {
            _laser.damageAmt = _vehicle._config.getFloat("small_projectile_damage");
        }

        _ikArms = GetComponentsInChildren<IKTest>();

        for (int i = 0; i < _ikArms.Length; i++)
        {
            IKTest arm = _ikArms[i];
            // Each arm gets the vehicle's damagable, so Start needs the vehicle set through
            // SetHero beforehand.
            arm.setParentDamagable(_vehicle.GetDamagable());
        }
    }

    // rather than use an event delegate, we'll just poll here from FixedUpdate
    void FixedUpdate()
    {
        if (canFire)
        {
            if (currentShotsPerWait < shotsPerWait)
            {
                // Index 0 drives the left shot and index 1 the right, so at least two child arms
                // are expected.
                IKTest leftArm = _ikArms[0];
                IKTest rightArm = _ikArms[1];
                
                if (_laser == null)
                {
                    return;
                }

                bool left = leftArm.IsRetracted();
                bool right = rightArm.IsRetracted();
                bool leftFree = leftArm.GetMagnet().GetCurrent() == null;
                bool rightFree = rightArm.GetMagnet().GetCurrent() == null;
                // A side shot is enabled only when its arm is retracted and its magnet holds
                // nothing; e.g. a left arm carrying an object disables the left shot while the
                // right may still fire.
                _laser.left = left && leftFree;
                _laser.right = right && rightFree;
                bool fired = _laser.Fire(_vehicle.GetComponent<Rigidbody>().velocity);
                if (fired)
                {
                    currentShotsPerWait++;
                    lastFireTime = 0f;
                }
            }
            else
            {
                // Inside FixedUpdate, Time.deltaTime returns the fixed step, so the cooldown
                // advances by it each physics tick until waitBetweenFire is exceeded and the burst
                // count resets.
                lastFireTime += Time.deltaTime;
                if (lastFireTime > waitBetweenFire)
                {
                    currentShotsPerWait = 0;
                }
            }
        }
    }

    public override HeroAIManager.DirectiveState handleDirective(AIDirective directive)
    {
        if (directive.action == "FIRE CHARGELASER")
        {
            // The charge laser is created once, placed at the muzzle and parented to the vehicle,
            // then reused for later directives.
            if (_laserMissile == null)
            {
                GameObject go = UnityEngine.Object.Instantiate(laserMissilePrefab) as GameObject;
                go.transform.position = _vehicle.muzzlePoint.transform.position;
                go.transform.parent = _vehicle.transform;

                _laserMissile = go.GetComponent<LaserMissile>();
                _laserMissile.chargeLaserBuildup = chargeLaserBuildup;
                _laserMissile.chargeLaserHitMothership = chargeLaserHitMothership;
            }

            // While the charge laser is busy the directive returns NEXT; otherwise its duration
            // and damage per second are refreshed from config before firing.
            if (!_laserMissile.IsBusy())
            {
                _laserMissile.fireDuration = _vehicle._config.getFloat("chargeLaserTime");
                _laserMissile.damagePerSecond = _vehicle._config.getFloat("chargeLaserDamage");

                // Normal fire pauses for the charge, and WaitForLaserMissile re-enables it once
                // the laser is no longer busy.
                canFire = false;
                _laserMissile.StartFiring(directive.waitAfter);
                StartCoroutine(WaitForLaserMissile(directive));
                return HeroAIManager.DirectiveState.HANDLED;
            }

            return HeroAIManager.DirectiveState.NEXT;
        }

        if (directive.action == "DEPLOY TURRETMINE")
        {
            if (_aiManager.UsedFarSlots() < _vehicle._config.getInt("maxTurretMines"))
            {
                // Config values are written onto the prefab's TurretMine before DeployDeployable
                // instantiates it, so the new copy carries them.
                TurretMine turretMine = turretMinePrefab.GetComponent<TurretMine>();
                turretMine.turretMineProjectileDamage = _vehicle._config.getFloat("turret_mine_proj_damage");
                turretMine.waitBetweenFire = _vehicle._config.getFloat("turretFrequency");
                StartCoroutine(DeployDeployable(directive, turretMinePrefab, SpatialNode.SpatialNodeZone.FAR));
                return HeroAIManager.DirectiveState.HANDLED;
            }
            return HeroAIManager.DirectiveState.NEXT;
        }

        if (directive.action == "DEPLOY GRABBER")
        {
            // Every arm whose magnet is empty is extended; the action returns NEXT in every case,
            // and WaitForArms later retracts arms that caught nothing.
            if (!deploying)
            {
                bool deployed = false;

                foreach (IKTest ik in _ikArms)
                {
                    if (!ik.GetMagnet().HasObject())
                    {
                        deployed = true;
                        ik.DeployArms();
                    }
                }

            	if (deployed)
                {
                  deploying = true;
                  StartCoroutine(WaitForArms(directive));
                  return HeroAIManager.DirectiveState.NEXT;
                }
                else
                {
                    return HeroAIManager.DirectiveState.NEXT;
                }
            }
            else {
              return HeroAIManager.DirectiveState.NEXT;
            }
        }

        if (directive.action == "MOVE FORWARD")
        {
			// FindOpenMoveSpot may return null, in which case the vehicle stays put and
			// PushAIDirective runs at once.
			StartCoroutine(MoveToLane(directive));
            return HeroAIManager.DirectiveState.HANDLED;
        }

        if (directive.action == "MOVE")
        {
            StartCoroutine(MoveToLaneBasic(UnityEngine.Random.Range(0,5), directive));
            return HeroAIManager.DirectiveState.HANDLED;
        }

        return HeroAIManager.DirectiveState.UNHANDLED;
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
    /// True as soon as any arm's magnet is empty; false when every arm holds an object or there are
    /// no arms.
    /// </summary>
    public bool OpenArm()
    {
        foreach (IKTest arm in _ikArms)
        {
            if (!arm.GetMagnet().HasObject())
                return true;
        }
        return false;
    }

    private IEnumerator WaitForLaserMissile(AIDirective directive)
    {
        canFire = false;
        while (_laserMissile.IsBusy())
        {
            yield return null;
        }

        canFire = true;
        _aiManager.PushAIDirective();
    }

    private IEnumerator WaitForArms(AIDirective directive)
    {
        // When every arm already holds something, the waits and retraction are skipped and only
        // the flags are reset.
        if (OpenArm())
        {
            //wait for grabber to be done - plus a bit
            float waitfordirective = 0f;
            float lastTimestamp = Time.time;
            while (waitfordirective < directive.waitAfter)
            {
                // Adds the Time.time gap between frames; e.g. frames at 10.00 and 10.02 add 0.02.
                waitfordirective += Time.time - lastTimestamp;
                lastTimestamp = Time.time;
                yield return null;
            }

            foreach (IKTest ik in _ikArms)
            {
                if (!ik.GetMagnet().HasObject())
                {
                    // Arms holding an object stay extended.
                    ik.RetractArm();
                }
            }

            bool retracting = true;

            // Polls each frame until no arm reports retracting; the loop yields at least once.
            while (retracting)
            {
                retracting = false;
                foreach (IKTest ik in _ikArms)
                {
                    if (ik.IsRetracting())
                    {
                        retracting = true;
                        break;
                    }
                }

                yield return null;
            }
        }

        deploying = false;
        // Normal fire returns unless a charge laser exists and is still busy, in which case
        // WaitForLaserMissile restores it later.
        canFire = _laserMissile == null || !_laserMissile.IsBusy();
    }

	private IEnumerator MoveToLaneForFun(AIDirective directive)
    {
        SpatialNode node = FindOpenMoveSpot();
        if (node != null)
        {
            Vector3 startPosition = _vehicle.transform.position;
            var startDistance = Vector3.Distance(startPosition, node.transform.position);
            float moveTime = startDistance / _vehicle._config.getInt("moveSpeed");
            yield return StartCoroutine(MoveToLaneProper(node, moveTime));

            float waitfordirective = 0f;
            while (waitfordirective < directive.waitAfter)
            {
                waitfordirective += Time.deltaTime;
                yield return null;
            }
        }
    }

	private IEnumerator MoveToLane(AIDirective directive)
    {
        SpatialNode node = FindOpenMoveSpot();
        if (node != null)
        {
            Vector3 startPosition = _vehicle.transform.position;
            var startDistance = Vector3.Distance(startPosition, node.transform.position);
            float moveTime = startDistance / _vehicle._config.getInt("moveSpeed");
            yield return StartCoroutine(MoveToLaneProper(node, moveTime));

            float waitfordirective = 0f;
            while (waitfordirective < directive.waitAfter)
            {
                waitfordirective += Time.deltaTime;
                yield return null;
            }
        }

        _aiManager.PushAIDirective();
    }

    /// <summary>
    /// Travel time is distance divided by moveSpeed, followed by waitAfter seconds before
    /// PushAIDirective.
    /// </summary>
    private IEnumerator MoveToLaneBasic(int slot, AIDirective directive)
    {

        HeroMovementNode node = _aiManager.GetHeroNodeForIndex(slot);

        Vector3 startPosition = _vehicle.transform.position;
        var startDistance = Vector3.Distance(startPosition, node.transform.position);
        float moveTime = startDistance / _vehicle._config.getInt("moveSpeed");
        yield return StartCoroutine(MoveToLaneProper(node, moveTime));

        float waitfordirective = 0f;
        while (waitfordirective < directive.waitAfter)
        {
            waitfordirective += Time.deltaTime;
            yield return null;
        }
        _aiManager.PushAIDirective();
    }


    private SpatialNode FindOpenMoveSpot()
    {
        SpatialNode currentNode = _vehicle._currentNode;
        SpatialNode.SpatialNodeZone zone = currentNode.GetZone();
        // Random.Range(0, 2) yields 0 or 1, an even choice between the HERO and MID zones.
        SpatialNode.SpatialNodeZone openZone = UnityEngine.Random.Range(0, 2) == 0 ? SpatialNode.SpatialNodeZone.HERO : SpatialNode.SpatialNodeZone.MID;

        // Already in the chosen zone: a random node of that zone, or null if that node is
        // occupied.
        if (zone == openZone)
        {
            SpatialNode[] openNodes = _aiManager.GetNodesForZone(openZone);
            int slot = UnityEngine.Random.Range(0, openNodes.Length);
            SpatialNode node = openNodes[slot];
            return node._object == null ? node : null;
        }
        else
        {
            // Otherwise MID looks among the current node's ForwardNodes and HERO among its
            // BackwardNodes; a null or occupied pick returns null rather than trying another node.
            SpatialNode[] safeNodes = null;
            if (openZone == SpatialNode.SpatialNodeZone.MID)
            {
                safeNodes = currentNode.ForwardNodes();
            }
            else
            {
                safeNodes = currentNode.BackwardNodes();
            }

            int slot = UnityEngine.Random.Range(0, safeNodes.Length);
            SpatialNode node = safeNodes[slot];
            return node != null && node._object == null ? node : null;
        }
    }
}
