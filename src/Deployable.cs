/*
 * Base for objects placed on spatial nodes, holding the node and the AI manager.
 */
using UnityEngine;

public class Deployable : MonoBehaviour {

    public SpatialNode _node;

    protected HeroAIManager _aiManager;

    public virtual void OnCreate(SpatialNode start, SpatialNode end)
    {

    }

    public virtual void OnFullyDeployed()
    {

    }

    public void SetAiManager(HeroAIManager manager)
    {
        _aiManager = manager;
    }

    protected virtual void OnDestroy()
    {
        // SetAiManager must have run first, because destruction releases this object's node lock
        // through it.
        _aiManager.ReleaseNodeLock(_node, this);
    }

    public void SetSpatialNode(SpatialNode node)
    {
        _node = node;
    }
}
