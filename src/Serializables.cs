/// <summary>
/// Bone and environment enums. Each ends with Count, whose value equals the number of entries
/// before it: 10 bones and 11 environments.
/// </summary>
public enum Bones
{
    Head,
    LeftFinger,
    RightFinger,
    LeftForeArm,
    RightForeArm,
    LeftHand,
    RightHand,
    Hips,
    LeftShoulder,
    RightShoulder,
    Count
}

public enum Enviroments
{
	Beach,
    IndoorArena,
    Stadium,
    Rainforest,
    Grassfield,
    Basketball,
    Soccer,
    SwimmingPool,
    Fencing,
    Weightlifting,
    Velodrome,
    Count
}
