using UnityEngine;

public class GlitchDirectives : DirectivePack
{
    private bool deploying;
    private IKTest[] _ikArms;

    void Start()
    {
        _ikArms = GetComponentsInChildren<IKTest>();
    }

    /// <summary>
    /// MOVE starts no move, so it reports NEXT and the manager pushes the next directive.
    /// </summary>
    public override HeroAIManager.DirectiveState handleDirective(AIDirective directive)
    {
        if (directive.action == "MOVE")
        {
            return HeroAIManager.DirectiveState.NEXT;
        }

        if (directive.action == "DEPLOY MINE")
        {
            _ikArms[0].DeployArms();
            return HeroAIManager.DirectiveState.UNHANDLED;
        }

        return HeroAIManager.DirectiveState.UNHANDLED;
    }
}
