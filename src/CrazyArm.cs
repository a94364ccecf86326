/*
 * An arm variant whose captured-target logic clears its target.
 */
using UnityEngine;

public class CrazyArm : IKTest
{
    protected override void CapturedLogic()
    {
        target = null;
    }
}
