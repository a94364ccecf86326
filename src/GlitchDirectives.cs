/*
 * Claims MOVE as handled without moving, and on DEPLOY MINE extends the first child IK arm yet
 * still returns UNHANDLED.
 */
using UnityEngine;

public class GlitchDirectives : DirectivePack
{
    private bool deploying;
    private IKTest[] _ikArms;

    void Start()
    {
        // Arms come from child objects, so DEPLOY MINE needs at least one.
        _ikArms = GetComponentsInChildren<IKTest>();
    }

    public override HeroAIManager.DirectiveState handleDirective(AIDirective directive)
    {
        if (directive.action == "MOVE")
        {
            return HeroAIManager.DirectiveState.HANDLED;
        }

        if (directive.action == "DEPLOY MINE")
        {
            _ikArms[0].DeployArms();
            return HeroAIManager.DirectiveState.UNHANDLED;
        }

        return HeroAIManager.DirectiveState.UNHANDLED;
    }
}
