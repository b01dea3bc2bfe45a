/*
 * Option sets for what a synchronized view serializes of a transform or rigidbody, how its
 * ownership may change, and how its state is sent.
 */
using UnityEngine;

public enum OnSerializeTransform
{
    OnlyPosition,
    OnlyRotation,
    OnlyScale,
    PositionAndRotation,
    All
}

public enum OnSerializeRigidBody
{
    OnlyVelocity,
    OnlyAngularVelocity,
    All,
}

public enum OwnershipOption
{
    Fixed,
    Takeover,
    Request
}

public enum ViewSynchronization
{
    Off,
    ReliableDeltaCompressed,
    Unreliable,
    UnreliableOnChange
}
