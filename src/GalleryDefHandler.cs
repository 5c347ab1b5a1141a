using System;
using UnityEngine;

public static partial class GalleryDefHandler
{
	//------------------------------------------------------------------
	// Four frames to a wall, the walls in turn north, east, south and west of a square room centred
	// on the origin; each frame faces into the room.
	public static void		GetDefaultPositionAndRotationForFrame(int iFrameIndex, out Vector3 rot, out Vector3 pos)
	{
		rot = new Vector3(0, 90 * (iFrameIndex / 4), 0);
		pos = Quaternion.Euler(rot) * new Vector3(-4.5f + 3 * (iFrameIndex % 4), 1.5f, 8);
	}
}
