using UnityEngine;

/// <summary>
/// One quad piece of a broken sprite, as SpriteBreaker and ShieldMotionController cut it: its
/// transform and renderer, its starting pose, the curves it flies along and its smoke.
/// </summary>
public class Shard
{
    public Transform shardTransform;
    public MeshRenderer shardRenderer;

    public Vector3 initialLocalPosition;
    public Quaternion initialLocalRotation;

    /// <summary>
    /// World position at the moment of the explosion; the curve offsets are added to it.
    /// </summary>
    public Vector3 explosionPosition;

    public int xCurveIndex;
    public int yCurveIndex;
    public int rCurveIndex;

    /// <summary>
    /// Grows with the shard's size; larger shards fly less far sideways.
    /// </summary>
    public float sizeMultiplier;

    public ParticleSystem smokeParticles;
}
