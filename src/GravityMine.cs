/*
 * Mine that plays the gravity field sprite animation on a child once it is fully deployed.
 */
using UnityEngine;

public class GravityMine : Mine
{
    private exSpriteAnimation _animation;
    public override void OnFullyDeployed()
    {
        base.OnFullyDeployed();
        // The child animation is looked up only on the first deploy and then cached.
        if (_animation == null)
        {
            _animation = GetComponentInChildren<exSpriteAnimation>();
        }
        _animation.Play("GravityFieldAnimation");

    }
}
