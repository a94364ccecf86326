/*
 * A shield that keeps hopping between neighbouring spatial nodes. Once deployed it picks a random
 * adjacent node and animates toward it. Its MoveShield ends by calling OnFullyDeployed again, so
 * the cycle repeats.
 */
using UnityEngine;
using System.Collections;

public class BouncyShield : Shield
{
    public float moveSpeed = 40f;

    public override void OnFullyDeployed()
    {
        var nodes = _aiManager.AdjacentNodes(_node);
        var nextNode = _aiManager.RandomNodeFromList(nodes);

        AnimateShield(_node, nextNode);
    }

    protected override IEnumerator MoveShield(SpatialNode start, SpatialNode end)
    {
        float elapsed = 0.0f;

        // Node lock ownership passes to the destination before the shield moves.
        _aiManager.ReleaseNodeLock(start, this);
        _aiManager.AcquireNodeLock(end, this);

        var startPosition = start.transform.position;
        var endPosition = end.transform.position;
        var startDistance = Vector3.Distance(startPosition, endPosition);
        // Travel time grows with distance. For example, 200 units at 40 per second takes 5
        // seconds.
        var moveTime = startDistance/moveSpeed;

        while (elapsed < moveTime)
        {
            GetComponent<Rigidbody>().MovePosition(Vector3.Lerp(startPosition, endPosition, elapsed/moveTime));
            elapsed += Time.deltaTime;

            yield return null;
        }

        OnFullyDeployed();
    }
}
