using System;
using System.IO;
using SkiaSharp;
using UnityEngine;
using Xunit;

// Gameplay, GalleryDefHandler and CA_Paths keep static state.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class GalleryTests
{
	private string	sFolder = Path.Combine(Path.GetTempPath(), "gallerytest_" + Guid.NewGuid().ToString("N"));

	//------------------------------------------------------------------
	// A photo of that size in the storage folder, made here.
	private string WritePhoto(string sName, int iWidth, int iHeight)
	{
		string	sPath = Path.Combine(sFolder, sName);
		using (SKBitmap bitmap = new SKBitmap(iWidth, iHeight))
		using (SKData data = bitmap.Encode(SKEncodedImageFormat.Jpeg, 90))
			File.WriteAllBytes(sPath, data.ToArray());
		return sPath;
	}

	private Scene NewScene()
	{
		Directory.CreateDirectory(sFolder);
		WritePhoto("photo.jpg", 2000, 1000);
		return new Scene(sFolder);
	}

	private string Photo()									{ return Path.Combine(sFolder, "photo.jpg"); }
	private string ImageFile(int iGallery, string sName)	{ return Path.Combine(sFolder, "Data", "Gallery_" + iGallery, sName); }

	private string Pick(Scene scene, int iFrame, string sPath = null)
	{
		scene.Do("frame " + iFrame);
		return scene.Do("pick " + (sPath ?? Photo()));
	}

	private static int ImageCountInFile(int iGalleryIndex)
	{
		GalleryDefHandler.LoadGalleryDef();
		return GalleryDefHandler.galleryDef.sGalleries[iGalleryIndex].iImageCount;
	}

	private static string Size(string sPath)
	{
		using (SKCodec codec = SKCodec.Create(sPath))
			return codec.Info.Width + "x" + codec.Info.Height;
	}

	//------------------------------------------------------------------
	[Fact]
	public void VisitorStandsThreeUnitsBeforeTheFrameOnTheFloor()
	{
		Vector3	rot, pos;
		GalleryDefHandler.GetVisitorPositionAndRotationForFrame(0, out rot, out pos);
		Assert.Equal((0f, 0f, 0f, -4.5f, 0f, 5f), (rot.x, rot.y, rot.z, pos.x, pos.y, (float)Math.Round(pos.z, 4)));
		GalleryDefHandler.GetVisitorPositionAndRotationForFrame(4, out rot, out pos);
		Assert.Equal((90f, 5f, 0f, 4.5f), (rot.y, (float)Math.Round(pos.x, 4), pos.y, (float)Math.Round(pos.z, 4)));
	}

	[Fact]
	public void ThumbnailIsTheCentredSquareOfTheShorterSide()
	{
		Vector2	vScale, vOffset;
		CA_Helper.MakeThumbnailScaleAndOffset(new Texture2D(400, 300), out vScale, out vOffset);
		Assert.Equal((0.75f, 1f, 0.125f, 0f), (vScale.x, vScale.y, vOffset.x, vOffset.y));
	}

	[Fact]
	public void DefaultGalleryFileIsReadBack()
	{
		CA_Paths.sDataPath = Path.Combine(sFolder, "Data");
		Directory.CreateDirectory(Path.Combine(CA_Paths.sDataPath, "Gallery_2"));
		File.WriteAllText(Path.Combine(CA_Paths.sDataPath, "Gallery_2", "Image_5.jpg"), "");
		GalleryDefHandler.CreateDefaultGalleryDef();
		GalleryDefHandler.galleryDef = null;
		GalleryDefHandler.LoadGalleryDef();
		GalleryDef	def = GalleryDefHandler.galleryDef;
		Assert.Equal(12, def.sGalleries.Count);
		for (int i = 0; i < 12; i++)
		{
			Assert.Equal(("Gallery " + (i + 1), i == 1 ? 1 : 0), (def.sGalleries[i].sName, def.sGalleries[i].iImageCount));
			Assert.Equal(16, def.sGalleries[i].sImages.Count);
			for (int j = 0; j < 16; j++)
				Assert.Equal(j + 1, def.sGalleries[i].sImages[j].iID);
		}
	}

	//------------------------------------------------------------------
	[Fact]
	public void FirstRunWritesTheFileAndALaterRunLoadsIt()
	{
		string	sScreen = NewScene().Screen();
		string	sFile = Path.Combine(sFolder, "Data", "Gallery.bin");
		Assert.Contains("galleries: *Gallery 1* | Gallery 2 |", sScreen);
		Assert.Contains("| Gallery 12\n", sScreen);
		Assert.Contains("frames: Frame 1 | Frame 2 |", sScreen);
		Assert.Contains("| Frame 16\n", sScreen);
		DateTime	written = File.GetLastWriteTimeUtc(sFile);
		Assert.Equal(sScreen, new Scene(sFolder).Screen());
		Assert.Equal(written, File.GetLastWriteTimeUtc(sFile));
	}

	[Fact]
	public void MissingStorageShowsRetryUntilFocusFindsIt()
	{
		Scene	scene = new Scene(sFolder);
		Assert.Equal("galleries: \nframes: \nretry panel shown\n", scene.Screen());
		Assert.Contains("retry panel shown", scene.Do("focus"));
		Directory.CreateDirectory(sFolder);
		string	sScreen = scene.Do("focus");
		Assert.Contains("*Gallery 1*", sScreen);
		Assert.DoesNotContain("retry", sScreen);
	}

	[Fact]
	public void SelectingAGalleryShowsItsFramesAndMarksIt()
	{
		Scene	scene = NewScene();
		Pick(scene, 1);
		string	sScreen = scene.Do("gallery 3");
		Assert.Contains("galleries: Gallery 1 | Gallery 2 | *Gallery 3* |", sScreen);
		Assert.Contains("frames: Frame 1 | Frame 2 |", sScreen);
		Assert.Equal(16, sScreen.Split("Frame ").Length - 1);
	}

	[Fact]
	public void RenamedGalleryIsSavedAndLoadedAgain()
	{
		NewScene().Do("rename 2 Holiday 2026");
		Assert.Contains("*Gallery 1* | Holiday 2026 | Gallery 3", new Scene(sFolder).Screen());
	}

	[Fact]
	public void PickedPhotoIsSavedFittedAndShownAsThumbnail()
	{
		Scene	scene = NewScene();
		scene.Do("frame 2");
		string	sScreen = scene.Do("pick old.jpg|" + Photo());
		Assert.Contains("frames: Frame 1 | 128x128 | Frame 3", sScreen);
		Assert.Equal("1024x512", Size(ImageFile(1, "Image_2.jpg")));
		Assert.Equal("256x128", Size(ImageFile(1, "Image_2_TN.jpg")));
		Assert.Equal(1, ImageCountInFile(0));
	}

	[Fact]
	public void PickerIsIdleAgainAfterAnInvalidAnswerOrACancel()
	{
		Scene	scene = NewScene();
		scene.Do("frame 1");
		Assert.Contains("*Gallery 1*", scene.Do("gallery 2"));
		scene.Do("pick a|b|c");
		Assert.Contains("*Gallery 2*", scene.Do("gallery 2"));
		scene.Do("frame 1");
		scene.Do("cancel");
		Assert.Contains("*Gallery 1*", scene.Do("gallery 1"));
		Assert.Contains("frames: 128x128 | Frame 2", Pick(scene, 1));
	}

	[Fact]
	public void SharedFileIsTakenByTheNextTapOnAnEmptyFrame()
	{
		Scene	scene = NewScene();
		scene.Do("share " + Photo());
		Assert.Contains("frames: Frame 1 | Frame 2 | 128x128 | Frame 4", scene.Do("frame 3"));
		Assert.True(File.Exists(ImageFile(1, "Image_3_TN.jpg")));
	}

	[Fact]
	public void TapOnAFilledFrameTogglesEditMode()
	{
		Scene	scene = NewScene();
		Pick(scene, 1);
		Assert.Contains("frames: 128x128 [x] | Frame 2", scene.Do("frame 1"));
		Assert.Contains("frames: 128x128 | Frame 2", scene.Do("frame 2"));
		scene.Do("frame 1");
		scene.Do("gallery 2");
		Assert.Contains("frames: 128x128 | Frame 2", scene.Do("gallery 1"));
	}

	[Fact]
	public void CloseIconDeletesThePhotoAndTheLastOneEndsEditMode()
	{
		Scene	scene = NewScene();
		Pick(scene, 1);
		Pick(scene, 2);
		Assert.Contains("frames: 128x128 | 128x128 |", scene.Do("close 1"));
		scene.Do("frame 1");
		Assert.Contains("frames: Frame 1 | 128x128 [x] | Frame 3", scene.Do("close 1"));
		Assert.False(File.Exists(ImageFile(1, "Image_1.jpg")) || File.Exists(ImageFile(1, "Image_1_TN.jpg")));
		Assert.Equal(1, ImageCountInFile(0));
		scene.Do("close 2");
		Assert.Equal(0, ImageCountInFile(0));
		Assert.Contains("frames: Frame 1 | Frame 2 | 128x128 | Frame 4", Pick(scene, 3));
	}

	[Fact]
	public void DragSwapsOrMovesThePhotoFiles()
	{
		Scene	scene = NewScene();
		Pick(scene, 1, WritePhoto("tall.jpg", 1000, 2000));
		Pick(scene, 2, WritePhoto("square.jpg", 300, 300));
		scene.Do("frame 1");
		Assert.Contains("frames: 256x256 [x] | 128x128 [x] | Frame 3", scene.Do("drag 1 2"));
		Assert.Equal(("300x300", "512x1024"), (Size(ImageFile(1, "Image_1.jpg")), Size(ImageFile(1, "Image_2.jpg"))));
		Assert.Contains("frames: 256x256 [x] | 128x128 [x] | Frame 3", scene.Do("drag 2 2"));
		Assert.Contains("frames: 256x256 [x] | Frame 2 | 128x128 [x] | Frame 4", scene.Do("drag 2 3"));
		Assert.Equal("512x1024", Size(ImageFile(1, "Image_3.jpg")));
		Assert.False(File.Exists(ImageFile(1, "Image_2.jpg")) || File.Exists(ImageFile(1, "Image_2_TN.jpg")));
	}

	[Fact]
	public void HelpPagesWrapRoundAndClose()
	{
		Scene	scene = NewScene();
		Assert.Contains("help page 1", scene.Do("help"));
		Assert.Contains("help page 3", scene.Do("prev"));
		Assert.Contains("help page 1", scene.Do("next"));
		Assert.Contains("help page 2", scene.Do("next"));
		Assert.DoesNotContain("help", scene.Do("closehelp"));
	}
}
