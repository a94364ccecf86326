/*
 * Named float depths that step from 0 down to -2.5; SplitMinion uses _2 (-1) as the z of spawned
 * minions.
 */
using UnityEngine;

public static class LayerManager {
    public const float _0 = 0f;
    public const float _1 = -0.5f;
    public const float _2 = -1f;
    public const float _3 = -1.5f;
    public const float _3_5 = -1.8f;
    public const float _4 = -2f;
    public const float _5 = -2.5f;
}
