using System;
using UnityEngine;

public static class CA_Paths
{
	//------------------------------------------------------------------
	public static void SetPaths()
	{
		#if UNITY_EDITOR
		sPersistentDataPath	= "../UserData"; 
		#else
		sPersistentDataPath	= Application.persistentDataPath;
		#endif
		sDataPath			= sPersistentDataPath + "/Data";
		sDataPath			= sDataPath.Replace("gallerym3", "gallery3");
		sPersistentDataPath	= sPersistentDataPath.Replace("gallerym3", "gallery3");
		sPersistentDataPath = sPersistentDataPath.Replace("/files", string.Empty);

		Debug.Log ("sPersistentDataPath = " + sPersistentDataPath);
		Debug.Log ("sDataPath = " + sDataPath);
	}

	public static string		sPersistentDataPath;
	public static string		sDataPath;
}
