/*
 * Enums that choose how an audio item picks among its sub-items, and whether a sub-item is a clip
 * or another item.
 */
using UnityEngine;
using System.Xml.Serialization;

public enum AudioPickSubItemMode
{
    Disabled,
    Random,
    RandomNotSameTwice,
    Sequence,
    SequenceWithRandomStart,
    AllSimultaneously,
    TwoSimultaneously,
    StartLoopSequenceWithFirst,
    RandomNotSameTwiceOddsEvens
}

public enum AudioSubItemType
{
    Clip,
    Item
}
