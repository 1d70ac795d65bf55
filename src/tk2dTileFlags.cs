/*
 * Flag bits 24–26 for flipping and rotating tiles; bits 0–23 stay clear.
 */
using System;

[Flags]
public enum tk2dTileFlags {
	None = 0,

	FlipX = 1 << 24,
	FlipY = 1 << 25,
	Rot90 = 1 << 26,
}
