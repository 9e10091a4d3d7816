/*
 * Swipe directions as bit flags, so tests use bitwise AND; Horizontal, Vertical and All are unions
 * of the single directions.
 */
using System;

[Flags]
public enum TKSwipeDirection
{
	Left = (1 << 0), // 000001
	Right = (1 << 1), // 000010
	Up = (1 << 2), // 000100
	Down = (1 << 4), // 010000
	Horizontal = Left | Right, // 000011
	Vertical = Up | Down, // 010100
	All = Horizontal | Vertical, // 010111
}
