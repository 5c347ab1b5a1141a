using System;
using System.IO;
using UnityEngine;
using ElicitIce;

public class CA_ImagePicker : ImagePicker
{
	private enum eState
	{
		IDLE,
		PROCESSING_1,
		PROCESSING_2,
		FINISHED
	}
	
	private ImagePickerData data;
	
	private eState state = eState.IDLE;
	private string sFullPath;
	private string sFullPathTN;

	//------------------------------------------------------------------
	// this delegate is for when the Image is Processed
	private void WriteImageFile(Texture2D texture) 
	{
		if (state == eState.PROCESSING_1)
		{
			// The first callback delivers the full-size image. It is saved, and the same source is
			// then processed again at 256x256 to make the thumbnail, which arrives through this
			// same callback.
			File.WriteAllBytes(sFullPath, texture.EncodeToJPG());
			data.maxWidth = 256;
			data.maxHeight = 256;
			ProcessImage(data, sFullPath);
			// The state changes only after ProcessImage returns, so this callback must not be
			// called synchronously during ProcessImage.
			state = eState.PROCESSING_2;
		} else
		{
			File.WriteAllBytes(sFullPathTN, texture.EncodeToJPG());
			state = eState.FINISHED;
		}
	}

	//------------------------------------------------------------------
	public override void ImagePickerCallback(string result) 
	{
		string strippedResult = null;
		// An entry that was left over from a picker session interrupted by a crash comes as
		// "leftover|current". Only the current part is passed on.
		if (result.Length > 0) 
		{
			// App crashed after image picker launch -> image data will be prepended to first received event
			string[] splitResult = result.Split(new char[]{'|'});
			if (splitResult.Length==1) 
			{ // no prepended image data
				strippedResult = splitResult[0];
			}
			else if (splitResult.Length==2) 
			{ // there is prepended image data, remove from first received event then process event
				strippedResult = splitResult[1];
				RemoveReceivedEntry(0, 1);
			}
		}
		// An empty result, or one with more than one separator, is treated as no result.
		if (strippedResult == null) 
		{ // no valid callback
			state = eState.IDLE;
			return;
		}
		
		base.ImagePickerCallback(strippedResult);
	}

	//------------------------------------------------------------------
	// this delegate is for if the user cancels.
	private void OnCancel(string msg) 
	{
		state = eState.IDLE;
	}

	//------------------------------------------------------------------
	public bool IsFinished()
	{
		return state == eState.FINISHED;
	}

	//------------------------------------------------------------------
	public bool IsIdle()
	{
		return state == eState.IDLE;
	}

	//------------------------------------------------------------------
	public bool TrySetIdle()
	{
		if (IsFinished())
		{
			state = eState.IDLE;
			return true;	
		}
		return false;	
	}

	//------------------------------------------------------------------
	public void Init()
	{
		data = new ImagePickerData();
		// we must tell the ImagePicker where to send the messages.
		data.gameObject = gameObject.name; 
		// also you must specify a callback for when the image data is loaded.
		data.callback   = ImagePickerCallback;
		
		// setting callbackOnCancel is optional.
		data.callbackOnCancel = OnCancel;
	}	
	
	
	//------------------------------------------------------------------
	public void GetImage(string sDir, string sFileName, string sFileNameTN)
	{
		state = eState.PROCESSING_1;

		sFullPath = sDir + "/" + sFileName;
		sFullPathTN = sDir + "/" + sFileNameTN;

		data.fileName = null;
		
		data.fileSubDir = null;

		data.bestFit = true;

		// we can say hey, show us the thing or picture or whatever.
		data.showCamera = true;
		
		// and dont use the HTML 'input type=file' picker on the browser.
		data.useDefault = false; 
		
		// setup the maximum width and height of the picture.
		data.maxWidth  = 1024;
		data.maxHeight = 1024;
		// and tell us where to put the image we get back.
		data.imageSetter = WriteImageFile;
		
		for (int i = 0; i < GetReceivedCount(); i++)
		{
			Debug.Log ("GetRawEntry(" + i + ") = " + GetRawEntry(i));
		}
		
		// Leading null entries are dropped so that a pending received file is taken in place of
		// opening a new picker.
		while (GetReceivedCount() > 0 && GetRawEntry(0) == null)
		{
			Debug.Log ("Removing null Entry");
			RemoveReceivedEntry(0, 1);
		}
		
		if (GetReceivedCount() > 0)
		{
			// A file received earlier but not yet consumed is processed first, without launching
			// the picker.
			ReceiveFile(data,0);
		}
		else
		{
			StartImagePicker(data);
		}
	}
}
