/*
 * Base for the hero's directive handlers. Awake looks up the AI manager and mothership by scene
 * object name, and SetHero supplies the vehicle. Subclasses override handleDirective and the hero
 * lifecycle hooks. Shared coroutines move the vehicle between nodes, deploy a prefab and wait, or
 * push this object back and return it.
 */
using UnityEngine;
using System.Collections;

public class DirectivePack : MonoBehaviour
{
    protected HeroAIManager _aiManager;
    protected HeroVehicle _vehicle;
    protected GameObject _mothership;
    /// <summary>
    /// BasicHeroDirectives fires its laser only while this is true.
    /// </summary>
    public bool PrimaryDirectivePack = true;

    private void Awake()
    {
        GameObject go = GameObject.Find("_MinesAndShields");
        // Left null when no object named _MinesAndShields exists, and directive handling relies on
        // that manager.
        _aiManager = go != null ? go.GetComponent<HeroAIManager>() : null;
        _mothership = GameObject.Find("Mothership");
    }

    public void SetHero(HeroVehicle veh)
    {
        _vehicle = veh;
    }

    public virtual HeroAIManager.DirectiveState handleDirective(AIDirective directive)
    {
        return HeroAIManager.DirectiveState.UNHANDLED;
    }

    protected IEnumerator MoveToLaneProper(SpatialNode node, float time)
    {
        if (_vehicle != null)
        {
            Vector3 startPosition = _vehicle.transform.position;
            // Sign of the height difference to the target: positive when the node lies below the
            // vehicle, zero when level.
            _vehicle.moveDirection = startPosition.y - node.transform.position.y;

            var elapsedMove = 0f;
            while (elapsedMove < time)
            {
                if (_vehicle != null)
                {
                    // Interpolates from the fixed start position. With time 2, at 0.5 seconds
                    // elapsed the vehicle is a quarter of the way. The fraction never reaches 1
                    // inside the loop, so the final MovePosition below snaps the vehicle onto the
                    // node; with time 0 the loop is skipped.
                    _vehicle.GetComponent<Rigidbody>().MovePosition(Vector3.Lerp(startPosition, node.transform.position, elapsedMove / time));
                }
                elapsedMove += Time.deltaTime;
                yield return null;
            }

            // A vehicle destroyed during the move takes no node.
            if (_vehicle == null)
            {
                yield break;
            }
            _vehicle.UpdateCurrentNode(node);
            // Recording the vehicle as occupant lets FindOpenMoveSpot treat the node as taken.
            node._object = _vehicle;
            _vehicle.moveDirection = 0f;

            if (_vehicle != null)
            {
                _vehicle.GetComponent<Rigidbody>().MovePosition(node.transform.position);
            }
        }
    }

    protected IEnumerator DeployDeployable(AIDirective directive, GameObject deployablePrefab, SpatialNode.SpatialNodeZone zone)
    {
        // Index 0 is the drive target, index 1 goes to the deployable's OnCreate.
        SpatialNode[] openNodes = _aiManager.FindSpotForMine();
        SpatialNode movenode = openNodes[0];
        SpatialNode minenode = openNodes[1];

        if (_vehicle != null)
        {
            Vector3 startPosition = _vehicle.transform.position;
            var startDistance = Vector3.Distance(startPosition, movenode.transform.position);
            float moveTime = startDistance / _vehicle._config.getFloat("moveSpeed");
            yield return StartCoroutine(MoveToLaneProper(movenode, moveTime));

            if (_vehicle != null)
            {
                GameObject instance = (GameObject)Instantiate(deployablePrefab, _vehicle.transform.position, deployablePrefab.transform.rotation);
                Deployable mine = _aiManager.BindDeployable<Deployable>(instance);
                mine.OnCreate(movenode, minenode);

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

    protected IEnumerator KickBack(float duration, float wait, Vector3 kickbackDirection)
    {
        var cachedTransform = transform;

        Vector3 startPos = cachedTransform.position;
        // Moves this object's own transform back along kickbackDirection, holds for wait seconds,
        // then snaps back; e.g. direction (0,0,1) from z 5 ends at z 4 before returning to 5.
        Vector3 endPos = startPos - kickbackDirection;
        var elapsed = 0f;

        while (elapsed < duration)
        {
            cachedTransform.position = Vector3.Lerp(startPos, endPos, elapsed / duration);
            elapsed += Time.deltaTime;
            yield return null;
        }

        elapsed = 0f;
        while (elapsed < wait)
        {
            elapsed += Time.deltaTime;
            yield return null;
        }

        cachedTransform.position = startPos;
    }

    public virtual void OnHeroReady() { }

    public virtual void OnHeroWin() { }

}
