/*
 * A minion whose max speed is also multiplied by the level's speed after the base applies its
 * details.
 */
using UnityEngine;

public class SpeedMinion : MinionTypeBase {

    public override void SetLevelDetails(PortState.MinionTypeLevelDetail levelDets)
    {
        base.SetLevelDetails(levelDets);
        _vehicle.maxSpeed *= levelDetails.speed;
    }
}
