// Stand-in for the ElicitIce image picker plug-in: the phone's photo picker. Only the members
// that CA_ImagePicker calls, plus the device's own part (a cancel and a file shared into the
// app), which the host calls in place of the phone. The image work is real: a picked or received
// file is loaded, scaled down to fit and handed to data.imageSetter on the picker's next Update.
using System;
using System.Collections.Generic;
using System.IO;
using SkiaSharp;
using UnityEngine;

namespace ElicitIce
{
	public class ImagePickerData
	{
		public string				gameObject;
		public Action<string>		callback;
		public Action<string>		callbackOnCancel;
		public string				fileName;
		public string				fileSubDir;
		public bool					bestFit;
		public bool					showCamera;
		public bool					useDefault;
		public int					maxWidth;
		public int					maxHeight;
		public Action<Texture2D>	imageSetter;
	}

	public class ImagePicker : MonoBehaviour
	{
		private ImagePickerData				pickerData;
		private List<string>				receivedFiles = new List<string>();
		private Queue<(ImagePickerData data, string sPath)>	pending = new Queue<(ImagePickerData, string)>();

		//------------------------------------------------------------------
		// Opens the device's picker; it answers later through ImagePickerCallback or
		// ImagePickerCancel.
		public void StartImagePicker(ImagePickerData data)
		{
			pickerData = data;
		}

		//------------------------------------------------------------------
		public virtual void ImagePickerCallback(string sPath)
		{
			ProcessImage(pickerData, sPath);
		}

		//------------------------------------------------------------------
		// The device's cancel of an open picker.
		public void ImagePickerCancel(string sMessage)
		{
			if (pickerData != null && pickerData.callbackOnCancel != null)
				pickerData.callbackOnCancel(sMessage);
		}

		//------------------------------------------------------------------
		// The device's hand-over of a file shared into the app.
		public void AddReceivedFile(string sPath)
		{
			receivedFiles.Add(sPath);
		}

		//------------------------------------------------------------------
		public int GetReceivedCount()
		{
			return receivedFiles.Count;
		}

		//------------------------------------------------------------------
		public string GetRawEntry(int iIndex)
		{
			return receivedFiles[iIndex];
		}

		//------------------------------------------------------------------
		public void RemoveReceivedEntry(int iIndex, int iCount)
		{
			receivedFiles.RemoveRange(iIndex, Math.Max(0, Math.Min(iCount, receivedFiles.Count - iIndex)));
		}

		//------------------------------------------------------------------
		public void ReceiveFile(ImagePickerData data, int iIndex)
		{
			string	sPath = receivedFiles[iIndex];
			receivedFiles.RemoveAt(iIndex);
			ProcessImage(data, sPath);
		}

		//------------------------------------------------------------------
		// Queues the file; it is loaded and handed on at the next Update, never during this call.
		public void ProcessImage(ImagePickerData data, string sPath)
		{
			pending.Enqueue((data, sPath));
		}

		//------------------------------------------------------------------
		void Update()
		{
			for (int i = pending.Count; i > 0; i--)
			{
				(ImagePickerData data, string sPath) = pending.Dequeue();
				Texture2D		texture = new Texture2D(2, 2);
				texture.LoadImage(File.ReadAllBytes(sPath));
				float	fScaleX = Math.Min(1f, (float)data.maxWidth / texture.width);
				float	fScaleY = Math.Min(1f, (float)data.maxHeight / texture.height);
				if (data.bestFit)
					fScaleX = fScaleY = Math.Min(fScaleX, fScaleY);
				SKImageInfo	info = new SKImageInfo(Math.Max(1, (int)Math.Round(texture.width * fScaleX)), Math.Max(1, (int)Math.Round(texture.height * fScaleY)));
				texture.bitmap = texture.bitmap.Resize(info, new SKSamplingOptions(SKFilterMode.Linear, SKMipmapMode.Linear));
				data.imageSetter(texture);
			}
		}
	}
}
