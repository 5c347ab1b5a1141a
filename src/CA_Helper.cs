using System;
using UnityEngine;

public static class CA_Helper
{
	//------------------------------------------------------------------
	public static void Log(string sMessage)
	{
		Debug.Log(sMessage);
	}

	//------------------------------------------------------------------
	// The centred square of the shorter side, as fractions of the texture: a 400x300 picture gives
	// scale (0.75, 1) and offset (0.125, 0).
	public static void MakeThumbnailScaleAndOffset(Texture2D texture, out Vector2 vScale, out Vector2 vOffset)
	{
		float	fSize = Mathf.Min(texture.width, texture.height);
		vScale = new Vector2(fSize / texture.width, fSize / texture.height);
		vOffset = new Vector2((1.0f - vScale.x) * 0.5f, (1.0f - vScale.y) * 0.5f);
	}
}
