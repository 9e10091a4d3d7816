/*
 * Enums for avatar looks, directions and input gestures. Direction.Count comes after the four
 * directions, so its value, 4, equals their number.
 */
using UnityEngine;

public enum AvatarType
{
    Basic,
    Special
}

public enum Gender
{
    Male,
    Female
}

public enum Costume
{
    Sport,
    Casual,
    Water,
    Formal,
    Judo,
    Fencing
}

public enum Skin
{
    Light,
    Mixed,
    Dark
}

public enum Direction
{
    Up,
    Down,
    Left,
    Right,
    Count
}

public enum Gesture
{
    Tap,
    SwipeLeft,
    SwipeRight,
    SwipeDown,
    SwipeUp,
    HoldRight,
    HoldLeft,
    SwipeLeftStraight,
    SwipeRightStraight,
    Tilt,
    SwipeRight_TopRight,
    SwipeLeft_TopLeft
}
