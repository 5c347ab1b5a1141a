/*
 * Stores galleries of numbered images as serializable data and builds, saves, loads and resolves
 * file paths for them through GalleryDefHandler. The handler keeps one shared galleryDef, which
 * LoadGalleryDef or CreateDefaultGalleryDef must set before the path, count and save methods touch
 * it. CA_Paths.SetPaths must run first, because every file path here starts from sDataPath. The
 * definition is saved with BinaryFormatter as Gallery.bin in sDataPath. Image files are named
 * sDataPath/Gallery_<id>/Image_<id>.jpg.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;

using UnityEngine;
using UnityEngine.UI;

[Serializable]
public class ImageEntity
{
	public int	iID;
	
	//------------------------------------------------------------------
	public ImageEntity(int liID)
	{
		iID		= liID;
	}

	//------------------------------------------------------------------
	public string GetFileName()
	{
		// For example, ID 7 gives "Image_7.jpg", and the thumbnail method below gives
		// "Image_7_TN.jpg".
		return ("Image_" + iID.ToString() + ".jpg");
	}

	//------------------------------------------------------------------
	public string GetFileNameThumbnail()
	{
		return ("Image_" + iID.ToString() + "_TN.jpg");
	}
}

[Serializable]
public class GalleryEntity
{
	public int					iID;
	public string				sName;
	/// <summary>
	/// Counts only the images whose full-size file exists on disk, as set by UpdateImageCount, so
	/// it can be lower than sImages.Count.
	/// </summary>
	public int					iImageCount;
	public List<ImageEntity>	sImages;

	//------------------------------------------------------------------
	public GalleryEntity(int liID)
	{
		iID		= liID;
		sImages = new List<ImageEntity>();
	}

	//------------------------------------------------------------------
	public string GetPathName()
	{
		return ("Gallery_" + iID.ToString());
	}

	//------------------------------------------------------------------
	public int GetNextImageID()
	{
		// The next ID is the largest existing ID plus one, and an empty list yields 1. For
		// example, IDs 1, 5 and 3 give 6. Gaps in the IDs are never reused.
		int		iNextID = 0;
		for (int i = 0; i < sImages.Count; i++)
		{
			if (sImages[i].iID > iNextID)
				iNextID = sImages[i].iID;
		}
		return (iNextID + 1);
	}

	//------------------------------------------------------------------
	public bool HasImages()
	{
		return (sImages.Count > 0);
	}
}

[Serializable]
public class GalleryDef
{
	public List<GalleryEntity>	sGalleries;
	
	//------------------------------------------------------------------
	public GalleryDef()
	{
		sGalleries = new List<GalleryEntity>();
	}

	//------------------------------------------------------------------
	public int GetNextGalleryID()
	{
		int		iNextID = 0;
		for (int i = 0; i < sGalleries.Count; i++)
		{
			if (sGalleries[i].iID > iNextID)
				iNextID = sGalleries[i].iID;
		}
		return (iNextID + 1);
	}
}

public static partial class GalleryDefHandler
{
	public const string				cGalleryDefName	= "Gallery.bin";
	public static GalleryDef		galleryDef;
	
	//------------------------------------------------------------------
	static void		CheckCreateDataDirectory()
	{
		if (!Directory.Exists(CA_Paths.sDataPath))
			Directory.CreateDirectory(CA_Paths.sDataPath);
	}

	//------------------------------------------------------------------
	static void		UpdateImageCount(int iGalleryIndex)
	{
		int		iImageCount = 0;
		for (int j = 0; j < galleryDef.sGalleries[iGalleryIndex].sImages.Count; j++)
		{
			// Checks only the full-size, non-temp file, so a gallery with thumbnails but no main
			// images counts 0.
			if (File.Exists(GetFullImageFileName(iGalleryIndex, j, false, false)))
				iImageCount++;

		}
		galleryDef.sGalleries[iGalleryIndex].iImageCount = iImageCount;
	}

	//------------------------------------------------------------------
	public static void		GetVisitorPositionAndRotationForFrame(int iFrameIndex, out Vector3 rot, out Vector3 pos)
	{
		// Get default position and set it to the visitor.
		GetDefaultPositionAndRotationForFrame(iFrameIndex, out rot, out pos);
		Quaternion	q = Quaternion.Euler(rot);
		// Pushes the visitor 3 units backwards along the frame's facing direction, then sets the
		// height to 0.
		Vector3		vPosChange = q * (Vector3.back * 3f);
		pos				+= vPosChange;
		pos.y			= 0;
	}

	//------------------------------------------------------------------
	public static void CreateDefaultGalleryDef()
	{
		galleryDef = new GalleryDef();
		// The IDs start at 1 and grow, so gallery i gets ID i+1 and each gallery's 16 images get
		// IDs 1 to 16. The image counts reflect whatever files already exist on disk.
		for (int i = 0; i < 12; i++)
		{
			galleryDef.sGalleries.Add(new GalleryEntity(galleryDef.GetNextGalleryID()));
			galleryDef.sGalleries[i].sName = "Gallery " + (i + 1).ToString();
			
			for (int j = 0; j < 16; j++)
				galleryDef.sGalleries[i].sImages.Add(new ImageEntity(galleryDef.sGalleries[i].GetNextImageID()));
			UpdateImageCount(i);
		}
		
		// Save the file.
		CheckCreateDataDirectory();
		IFormatter formatter = new BinaryFormatter();
		Stream s = new FileStream (CA_Paths.sDataPath + "/" + cGalleryDefName, FileMode.Create, FileAccess.Write, FileShare.None);
		formatter.Serialize(s, galleryDef);
		s.Close ();
		Debug.Log ("Default Gallery.bin created");
	}
	
	//------------------------------------------------------------------
	public static string	GetFullImageFileName(int iGalleryIndex, int iImageIndex, bool bThumbnail, bool bTemp)
	{
		string		sRelativePath		= galleryDef.sGalleries[iGalleryIndex].GetPathName();
		string		sFullPath			= CA_Paths.sDataPath + "/" + sRelativePath;
		string		fileNameToSave;
		if (bThumbnail)
			fileNameToSave = galleryDef.sGalleries[iGalleryIndex].sImages[iImageIndex].GetFileNameThumbnail();
		else
			fileNameToSave = galleryDef.sGalleries[iGalleryIndex].sImages[iImageIndex].GetFileName();
		// The "tmp" prefix goes on the file name, not on the folder, for example
		// ".../Gallery_2/tmpImage_3_TN.jpg".
		if (bTemp)
			fileNameToSave = "tmp" + fileNameToSave;

		return (sFullPath + "/" + fileNameToSave);
	}
	
	//------------------------------------------------------------------
	public static void OverwriteGalleryDef()
	{
		IFormatter formatter = new BinaryFormatter();
		// FileMode.Create replaces the existing Gallery.bin. Unlike CreateDefaultGalleryDef, this
		// method does not create the data directory first.
		Stream s = new FileStream (CA_Paths.sDataPath + "/" + cGalleryDefName, FileMode.Create, FileAccess.Write, FileShare.None);
		formatter.Serialize(s, galleryDef);
		s.Close ();
	}

	//------------------------------------------------------------------
	static void		LogGalleryDef()
	{
		for (int i = 0; i < galleryDef.sGalleries.Count; i++)
		{
			Debug.Log ("Gallery: " + galleryDef.sGalleries[i].sName);
			Debug.Log ("ImageCount: " + galleryDef.sGalleries[i].iImageCount);
			for (int j = 0; j < galleryDef.sGalleries[i].sImages.Count; j++)
				Debug.Log (galleryDef.sGalleries[i].GetPathName () + "/" + galleryDef.sGalleries[i].sImages[j].GetFileName());
		}
	}

	//------------------------------------------------------------------
	public static void LoadGalleryDef()
	{
		// Load the file.
		IFormatter formatter = new BinaryFormatter();
        // Opening with FileMode.Open throws if Gallery.bin is missing, and this happens before the
        // try block.
        Stream s = new FileStream (CA_Paths.sDataPath + "/" + cGalleryDefName, FileMode.Open, FileAccess.Read, FileShare.Read);
		try 
		{
	        galleryDef = (GalleryDef) formatter.Deserialize(s);
		}
		catch (SerializationException e)
		{
			// After a failed deserialization, galleryDef keeps its previous value, which is null
			// if nothing set it earlier. The check below then only skips the success log.
			CA_Helper.Log("SerializationException: " + e.Message);
		}
		finally 
		{
			s.Close ();
		}
		if (galleryDef != null)
			Debug.Log ("Gallery.bin loaded");
	}
}
