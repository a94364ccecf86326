/*
 * Runs the Glitch hero's AI directives: handleDirective matches each AIDirective's action string
 * and starts a coroutine for it. Each coroutine moves the vehicle to a chosen node with
 * MoveToLaneProper, taking distance divided by the configured moveSpeed, then may spawn a mine,
 * shield or missile and wait waitAfter seconds. Every coroutine ends by calling
 * _aiManager.PushAIDirective, even when the move is skipped. DamagableBubbler forwards damage to
 * another Damagable.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class AIDirective
{
    /// <summary>
    /// sync is not set here and keeps its default of true.
    /// </summary>
    public AIDirective(string action, float waitAfter)
    {
        this.action = action;
        this.waitAfter = waitAfter;
    }

    /// <summary>
    /// Compared by exact, case-sensitive match in handleDirective.
    /// </summary>
    public string action = string.Empty;
    /// <summary>
    /// Seconds to wait after the action finishes, counted frame by frame in the coroutines below.
    /// </summary>
    public float waitAfter = 0.0f;

    public bool sync = true;
}

/// <summary>
/// Forwards damage to its target and drops damage until setTarget has run. setTarget reads
/// target.collisionType, so target must be non-null.
/// </summary>
public class DamagableBubbler : Damagable
{
    public override void OnDamage(float amount, int layer)
    {
        if(_bubblerTarget != null)
        {
            _bubblerTarget.OnDamage(amount, layer);
        }
    }

    public void setTarget(Damagable target)
    {
        _bubblerTarget = target;
        collisionType = target.collisionType;
    }

    /// <summary>
    /// Returns null until setTarget has been called.
    /// </summary>
    public override Damagable GetParentDamagable()
    {
        return _bubblerTarget;
    }

    Damagable _bubblerTarget;
}

public class BasicGlitchDirectives : BasicHeroDirectives
{


    /// <summary>
    /// HANDLED means a coroutine was started and will push the next directive itself. NEXT is
    /// returned only by the mine case at its limit, and UNHANDLED for any other action string.
    /// </summary>
    public override HeroAIManager.DirectiveState handleDirective(AIDirective directive)
    {
        if (directive.action == "MOVE")
        {
            // The integer Random.Range excludes its upper bound, so the lane is 0 to 4.
            StartCoroutine(MoveToLane(Random.Range(0, 5), directive));
            return HeroAIManager.DirectiveState.HANDLED;
        }
        else if (directive.action == "MOVE FORWARD")
        {
            StartCoroutine(MoveToOpenSpot(directive));
            return HeroAIManager.DirectiveState.HANDLED;
        }
        else if (directive.action == "DEPLOY MINE")
        {
            // A mine is deployed with 0, 1 or 2 used slots. At 3 or more, NEXT is returned and no
            // coroutine starts.
            if (_aiManager.UsedSpacedFarSlots() < 3)
            {
                StartCoroutine(DeployMine(directive));
                return HeroAIManager.DirectiveState.HANDLED;
            }
            else
                return HeroAIManager.DirectiveState.NEXT;
        }
        else if (directive.action == "DEPLOY SHIELD")
        {
            StartCoroutine(DeployShield(directive));
            return HeroAIManager.DirectiveState.HANDLED;
        }
        else if (directive.action == "FIRE MISSILE")
        {
            StartCoroutine(FireMissile(directive));
            return HeroAIManager.DirectiveState.HANDLED;
        }

        return HeroAIManager.DirectiveState.UNHANDLED;
    }

    protected IEnumerator DeployMine(AIDirective directive)
    {
        // Element 0 is where the vehicle moves and element 1 is passed to the mine. The array is
        // indexed with no length check, so it needs at least two entries.
        SpatialNode[] openNodes = _aiManager.FindSpotSpacedForMine();
        SpatialNode movenode = openNodes[0];
        SpatialNode minenode = openNodes[1];

        if (_vehicle != null && movenode != null)
        {
            Vector3 startPosition = _vehicle.transform.position;
            float startDistance = Vector3.Distance(startPosition, movenode.transform.position);
            // getInt gives an int, so this is float division; for example, distance 12 and
            // moveSpeed 4 give 3 seconds.
            float moveTime = startDistance / _vehicle._config.getInt("moveSpeed");

            // Yielding the started coroutine suspends this one until the move completes.
            yield return StartCoroutine(MoveToLaneProper(movenode, moveTime));

            // The vehicle is checked again because it can be destroyed during the move. If it is
            // gone, no mine is made and the wait is skipped.
            if (_vehicle != null)
            {
                GameObject instance = (GameObject)Instantiate(minePrefab, _vehicle.transform.position, minePrefab.transform.rotation);
                Mine mine = _aiManager.BindDeployable<Mine>(instance);
                mine.OnCreate(movenode, minenode);
                // Adds each frame's deltaTime until waitAfter is reached, overshooting by at most
                // one frame. A waitAfter of 0 or less skips the loop.
                float waitfordirective = 0.0f;
                while (waitfordirective < directive.waitAfter)
                {
                    waitfordirective += Time.deltaTime;
                    yield return null;
                }
            }

        }

        // Reached on every path, including when there was no vehicle or no node to move to.
        _aiManager.PushAIDirective();
    }

    IEnumerator FireMissile(AIDirective directive)
    {
        SpatialNode heroSpot = _aiManager.GetCurrentHeroNode();
        // A random lane from 0 to 4, as in MOVE.
        int slot = Random.Range(0, 5);
        HeroMovementNode movenode = _aiManager.GetHeroNodeForIndex(slot);

        if (_vehicle != null && movenode != null)
        {
            Vector3 startPosition = _vehicle.transform.position;
            float startDistance = Vector3.Distance(startPosition, movenode.transform.position);
            float moveTime = startDistance / _vehicle._config.getInt("moveSpeed");

            yield return StartCoroutine(MoveToLaneProper(movenode, moveTime));

            // Firing also needs _mothership, although only the vehicle's presence decides whether
            // the move happened.
            if (_vehicle != null && _mothership != null)
            {

                // The missile spawns at this component's own position and facing, not the
                // vehicle's.
                GameObject instance = (GameObject)Instantiate(missileProjectile, transform.position, missileProjectile.transform.rotation);
                instance.transform.forward = transform.forward;
                HeroTeleportMissile missile = _aiManager.BindDeployable<HeroTeleportMissile>(instance);
                missile.StartCoroutine(missile.FireMissile(movenode));
            }

            // Unlike the mine and shield cases, this wait sits outside the inner check. It runs
            // whenever the move was started, even if no missile was fired.
            float waitfordirective = 0.0f;
            while (waitfordirective < directive.waitAfter)
            {
                waitfordirective += Time.deltaTime;
                yield return null;
            }
        }

        _aiManager.PushAIDirective();
    }

    protected override IEnumerator DeployShield(AIDirective directive)
    {
        // As with the mine, element 0 is the move target and element 1 is the shield's node.
        SpatialNode[] path = _aiManager.FindSpotForShield();

        SpatialNode movenode = path[0];
        SpatialNode shieldNode = path[1];

        if (_vehicle != null && movenode != null)
        {
            Vector3 startPosition = _vehicle.transform.position;
            float startDistance = Vector3.Distance(startPosition, movenode.transform.position);
            float moveTime = startDistance / _vehicle._config.getInt("moveSpeed");

            yield return StartCoroutine(MoveToLaneProper(movenode, moveTime));

            if (_vehicle != null)
            {

                GameObject instance = (GameObject)Instantiate(shieldPrefab, _vehicle.transform.position, shieldPrefab.transform.rotation);
                BouncyShield shield = _aiManager.BindDeployable<BouncyShield>(instance);
                shield.AnimateShield(movenode, shieldNode);
                float waitfordirective = 0.0f;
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
    /// _vehicle is used without a null check here and in FindOpenMoveSpot. A null node skips both
    /// the move and the wait.
    /// </summary>
    IEnumerator MoveToOpenSpot(AIDirective directive)
    {
        SpatialNode node = FindOpenMoveSpot();
        if (node != null)
        {
            Vector3 startPosition = _vehicle.transform.position;
            float startDistance = Vector3.Distance(startPosition, node.transform.position);
            float moveTime = startDistance / _vehicle._config.getInt("moveSpeed");

            yield return StartCoroutine(MoveToLaneProper(node, moveTime));
            float waitfordirective = 0.0f;
            while (waitfordirective < directive.waitAfter)
            {
                waitfordirective += Time.deltaTime;
                yield return null;
            }

        }

        _aiManager.PushAIDirective();
    }

    /// <summary>
    /// Chooses MID or HERO with equal odds. Staying in the same zone picks any node of that zone,
    /// while changing zone picks from the current node's forward (MID) or backward (HERO)
    /// neighbours. Returns null instead of retrying when the chosen node is occupied or missing,
    /// and needs _vehicle._currentNode set.
    /// </summary>
    SpatialNode FindOpenMoveSpot()
    {
        SpatialNode currentNode = _vehicle._currentNode;

        SpatialNode.SpatialNodeZone currentZone = currentNode.GetZone();
        // The integer Random.Range(0, 2) yields 0 or 1.
        SpatialNode.SpatialNodeZone moveZone = Random.Range(0, 2) == 0 ? SpatialNode.SpatialNodeZone.MID : SpatialNode.SpatialNodeZone.HERO;

        if (currentZone == moveZone)
        {
            SpatialNode[] zoneNodes = _aiManager.GetNodesForZone(moveZone);
            // Needs at least one node in the zone, since the index is taken directly.
            int randMove = Random.Range(0, zoneNodes.Length);

            SpatialNode moveNode = zoneNodes[randMove];
            return moveNode._object == null ? moveNode : null;
        }
        else
        {
            SpatialNode[] moveNodes = null;
            if (moveZone == SpatialNode.SpatialNodeZone.MID)
            {
                moveNodes = currentNode.ForwardNodes();
            }
            else
            {
                moveNodes = currentNode.BackwardNodes();
            }

            int moveIndex = Random.Range(0, moveNodes.Length);
            SpatialNode moveNode = moveNodes[moveIndex];

            // Neighbour arrays may hold null entries, so the node is checked for null as well as
            // occupancy.
            return moveNode != null && moveNode._object == null ? moveNode : null;
        }
    }
}
