/*
 * Drives a gallery-of-images screen. On start it checks the storage folders, loads or creates the
 * gallery definition held by GalleryDefHandler, and builds one button per gallery in a panel.
 * Selecting a gallery rebuilds a grid of image slots from that gallery's entries and loads each
 * thumbnail file from disk. An empty slot hands off to caImagePicker, whose completion is polled
 * in Update to load the new thumbnail and store the image count. Clicking a filled slot toggles an
 * edit mode that shows close icons for deleting and allows drag and drop, which swaps or moves
 * image files between slots.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;

public class Gameplay : MonoBehaviour 
{	
	public Camera			cam;
	public Image			dragImage;
		
	public GameObject		GalleriesPanel;
	public GameObject		ImagesPanel;
	public GameObject		RetryPanel;

	public GameObject		HelpPanel;
	public Image[]			HelpPages;
	/// <summary>
	/// Index into HelpPages of the page shown; NextHelpPage and PrevHelpPage wrap it around both
	/// ends.
	/// </summary>
	private int				iCurrentHelpPage;
	
	private int				applicationGotFocusCount;
	/// <summary>
	/// Set by OnApplicationFocus and consumed once by Update, which then calls TryStartApp again.
	/// </summary>
	private bool			bRetryStartApp;

	/// <summary>
	/// Prefabs that are cloned for every gallery row and every image slot.
	/// </summary>
	public Button 			GalleryButton;
	public Button 			ImageButton;
	/// <summary>
	/// When true, filled slots show their close icon and can be dragged; ToggleEditMode flips it
	/// and refreshes every slot.
	/// </summary>
	private bool			bEditMode;
	
	public CA_ImagePicker	caImagePicker;
	
	/// <summary>
	/// Added to the pointer's local position on each drag event so the floating dragImage keeps the
	/// same placement relative to the pointer.
	/// </summary>
	private Vector2			dragOffset = new Vector2(0.0f, 0.0f);
	
	/// <summary>
	/// Drag state: -1 means no drag or no hovered slot; InitDragDrop resets all three together.
	/// </summary>
	private int				draggedImageIndex = -1;
	private int				draggedGalleryIndex = -1;
	private int				hoveringImageIndex = -1;
	
	#region Gallery Default Handling
	private List<Button> GalleryButtons = new List<Button>();
	
	/// <summary>
	/// Layout values in the panels' local units; rows grow downward, so vertical positions are
	/// negative.
	/// </summary>
	private float fGalleriesPanelWidth = 720.0f;
	private float fGalleriesPanelHeight = 420.0f;
		
	private float fGalleryButtonHeight = 80.0f;
	private float fGalleryButtonTopBorder = 20.0f;
	private float fGalleryButtonLeftBorder = 135.0f;
	private float fGalleryButtonYDistance = 20.0f;
	
	/// <summary>
	/// Height is the gaps between rows plus the row heights plus a border at top and bottom, never
	/// less than 420. For example, 6 buttons give 20*5 + 80*6 + 40 = 620; 1 button gives 120, which
	/// is raised to 420.
	/// </summary>
	private void AdjustGalleriesPanelHeight()
	{
		int iButtonCount = GalleryButtons.Count;
		float fPanelHeight = fGalleryButtonYDistance * (iButtonCount-1) + fGalleryButtonHeight * iButtonCount + 2.0f * fGalleryButtonTopBorder;
		fPanelHeight = Mathf.Max(fGalleriesPanelHeight, fPanelHeight);
		GalleriesPanel.GetComponent<RectTransform>().sizeDelta = new Vector2(fGalleriesPanelWidth, fPanelHeight);
	}
	
	/// <summary>
	/// Places the new row from the current count, so rows appear in the order added. Index 2 lands
	/// at y = -(80+20)*2 - 20 = -220.
	/// </summary>
	private void AddGalleryButton(GalleryEntity ge)
	{
	    Button tempButton = Instantiate(GalleryButton);

		int iButtonCount = GalleryButtons.Count;
		float fButtonTopPosition = -(fGalleryButtonHeight + fGalleryButtonYDistance)*iButtonCount - fGalleryButtonTopBorder;
		
		tempButton.transform.SetParent(GalleriesPanel.transform, false);
		tempButton.transform.localPosition = new Vector3(fGalleryButtonLeftBorder, fButtonTopPosition, 0);			       
		
		// Give the button the gallery name
		tempButton.GetComponentInChildren<Text>().GetComponent<InputField>().text = ge.sName;
		      
		 // Add a listener to the saying the text for the button has ended
		tempButton.GetComponentInChildren<Text>().GetComponent<InputField>().onEndEdit.AddListener(delegate 
		{
			GalleryTextEndEdit(tempButton.GetComponentInChildren<Text>().GetComponent<InputField>()); 
		});
		
		
		 // Add a listener to the button so that we can see when it is pressed
		tempButton.onClick.AddListener(delegate 
		{
			GalleryButtonClicked(tempButton); 
		});		
		
		GalleryButtons.Add(tempButton);
	}
	
	/// <summary>
	/// Matches the edited InputField to its row and writes the text to the gallery at the same
	/// index. This depends on GalleryButtons being built in the same order as sGalleries. Unmatched
	/// input is ignored.
	/// </summary>
	private void GalleryTextEndEdit(InputField input)
	{
		int iIndex = -1;
	
		for(int i=0; i<GalleryButtons.Count; i++)
		{
			if(GalleryButtons[i].GetComponentInChildren<Text>().GetComponent<InputField>()==input)
			{
				iIndex = i;
			}
		
		}
		
		if(iIndex!=-1)
		{
			GalleryDefHandler.galleryDef.sGalleries[iIndex].sName = input.text;
			GalleryDefHandler.OverwriteGalleryDef();
		}
	}
 
	#endregion Gallery Default Handling
 	
 	
 	#region Image Default Handling
	private List<Button> ImageButtons = new List<Button>();

	private float fImagesPanelWidth = 720.0f;
	private float fImagesPanelHeight = 860.0f;

	private float fImageButtonLeftBorder = 135.0f;
	private float fImageButtonWidth = 200.0f;
	private float fImageButtonXDistance = 50.0f;
	private float fImageButtonTopBorder = 50.0f;
	private float fImageButtonHeight = 200.0f;
	private float fImageButtonYDistance = 50.0f;
	private int	  iImageButtonsPerRow = 2;
	
	/// <summary>
	/// The selected gallery index feeds every file-name lookup; the selected image index is the
	/// slot Update fills once the picker finishes.
	/// </summary>
	private int iSelectedGalleryButtonIndex = -1;
	private int iSelectedImageButtonIndex = -1;
	
	/// <summary>
	/// Rows are ceil(count/perRow) through (count-1+perRow)/perRow, and gaps are (count-1)/perRow.
	/// With 7 slots that is 3 gaps (150), 4 rows (800) and borders (100), giving 1050. With 5 slots
	/// it gives 800, which is raised to 860.
	/// </summary>
	private void AdjustImagesPanelHeight()
	{
		int iButtonCount = ImageButtons.Count;
		float fPanelHeight = fImageButtonYDistance * ((iButtonCount-1)/iImageButtonsPerRow) + fImageButtonHeight * ((iButtonCount-1+iImageButtonsPerRow)/iImageButtonsPerRow) + 2.0f * fImageButtonTopBorder;
		fPanelHeight = Mathf.Max(fImagesPanelHeight, fPanelHeight);
		ImagesPanel.GetComponent<RectTransform>().sizeDelta = new Vector2(fImagesPanelWidth, fPanelHeight);
	}
	
	/// <summary>
	/// Column is count % perRow and row is count / perRow. The fourth slot (count 3) sits at x =
	/// 135 + 250 = 385 and y = -250 - 50 = -300.
	/// </summary>
	private void AddImageButton(ImageEntity ie)
	{
	    Button tempButton = Instantiate(ImageButton);

		int iButtonCount = ImageButtons.Count;
		
		float fButtonLeftPosition = fImageButtonLeftBorder + (fImageButtonWidth + fImageButtonXDistance)*(iButtonCount % iImageButtonsPerRow);
		float fButtonTopPosition = -(fImageButtonHeight + fImageButtonYDistance)*(iButtonCount / iImageButtonsPerRow) - fImageButtonTopBorder;
		
		tempButton.transform.SetParent(ImagesPanel.transform, false);
		tempButton.transform.localPosition = new Vector3(fButtonLeftPosition, fButtonTopPosition, 0);			      
		        
		// Give the button some text
		tempButton.GetComponentInChildren<Text>().text = "Frame " + ie.iID.ToString();
			
		tempButton.GetComponent<RectTransform>().sizeDelta = new Vector2(fImageButtonWidth, fImageButtonHeight);
		
		// CloseButton
		tempButton.GetComponentsInChildren<Button>()[1].onClick.AddListener(delegate 
		{
			ImageButtonCloseButtonClicked(tempButton); 
		});			
		
		 // Add a listener to the button so that we can see when it is pressed
		tempButton.onClick.AddListener(delegate 
		{
			ImageButtonClicked(tempButton); 
		});	
		
		// DragAndDrop
		EventTrigger.Entry beginDragEntry = new EventTrigger.Entry();
		beginDragEntry.eventID = EventTriggerType.BeginDrag;
		beginDragEntry.callback.AddListener( (eventData) => { ImageButtonBeginDrag((PointerEventData)eventData, tempButton); } );
		tempButton.GetComponent<EventTrigger>().triggers.Add( beginDragEntry );
		
		EventTrigger.Entry onDragEntry = new EventTrigger.Entry();
		onDragEntry.eventID = EventTriggerType.Drag;
		onDragEntry.callback.AddListener( (eventData) => { ImageButtonDrag((PointerEventData)eventData, tempButton); } );
		tempButton.GetComponent<EventTrigger>().triggers.Add( onDragEntry );
		
		EventTrigger.Entry endDragEntry = new EventTrigger.Entry();
		endDragEntry.eventID = EventTriggerType.EndDrag;
		endDragEntry.callback.AddListener( (eventData) => { ImageButtonEndDrag((PointerEventData)eventData, tempButton); } );
		tempButton.GetComponent<EventTrigger>().triggers.Add( endDragEntry );

		ImageButtons.Add(tempButton);
	}
	   
	/// <summary>
	/// A drag starts only in edit mode, with no drag already running, from a filled slot. The
	/// slot's sprite is copied to dragImage, which is moved to the front of its siblings. The
	/// offset from pointer to slot, plus a fixed (100, -100) shift, is then applied so the image
	/// starts beside the pointer.
	/// </summary>
	public void ImageButtonBeginDrag (PointerEventData eventData, UnityEngine.Object buttonObject) 
	{   
		if(bEditMode && draggedGalleryIndex==-1 && draggedImageIndex==-1)
		{
			int iImageButtonIndex = FindImageButtonIndex(buttonObject);
						
			if(IsImageLoaded(iImageButtonIndex))
			{
				draggedGalleryIndex = iSelectedGalleryButtonIndex;
				draggedImageIndex = iImageButtonIndex;
				
				dragImage.sprite = ImageButtons[iImageButtonIndex].image.sprite;
				
				dragImage.rectTransform.SetAsLastSibling();
				
				Vector2 pointerPosition;
				RectTransformUtility.ScreenPointToLocalPointInRectangle(ImagesPanel.GetComponent<RectTransform>(), eventData.position, cam, out pointerPosition);
							
				Vector3 localPos = ImageButtons[iImageButtonIndex].GetComponent<RectTransform>().localPosition;				
				Vector2 buttonPosition = new Vector2(localPos.x, localPos.y);
				
				dragOffset = buttonPosition - pointerPosition;
				
				dragOffset += new Vector2(100.0f, -100.0f);
				
				pointerPosition += dragOffset;
				
				dragImage.rectTransform.localPosition = pointerPosition;
			}
		}		
	}
  
    /// <summary>
    /// Clears all drag indices and parks dragImage at (-100, 100) in its parent's local space.
    /// </summary>
    private void InitDragDrop()
    {
    	draggedGalleryIndex = -1;
       	draggedImageIndex = -1;
       	hoveringImageIndex = -1;
       	
       	Vector2 defPos = new Vector2(-100.0f, 100.0f);
       	dragImage.rectTransform.localPosition = defPos;
    }
    
    /// <summary>
    /// Acts only when a drag began and the pointer was last over a different slot. If both slots
    /// are filled, the full-size and thumbnail files are swapped. If only the dragged slot is
    /// filled, its files are renamed into the target slot. Drag state is reset afterwards either
    /// way.
    /// </summary>
    public void ImageButtonEndDrag (PointerEventData eventData, UnityEngine.Object buttonObject)
    {
    	if(draggedGalleryIndex!=-1 && draggedImageIndex!=-1)
		{
			if(hoveringImageIndex!=draggedImageIndex && hoveringImageIndex!=-1)
			{
				Debug.Log("Perform image swap from " + draggedImageIndex.ToString() + " to " + hoveringImageIndex.ToString());
					                
				string sImageNameTN = GetFullImageFileName(draggedImageIndex, true);
				string sImageNameD = GetFullImageFileName(draggedImageIndex, false);
				
				string sImageNameTNTemp = GetFullImageFileNameTemp(draggedImageIndex, true);
				string sImageNameDTemp = GetFullImageFileNameTemp(draggedImageIndex, false);
				
				string sImageNameTN2 = GetFullImageFileName(hoveringImageIndex, true);
				string sImageNameD2 = GetFullImageFileName(hoveringImageIndex, false);
				
				if(IsImageLoaded(hoveringImageIndex) && IsImageLoaded(draggedImageIndex))
				{				
					// The dragged files first move to temporary names, which frees their names for
					// the target's files. The temporary files then take the target's names.
					// Changing this order would make a move onto an existing name.
					System.IO.File.Move(sImageNameD, sImageNameDTemp);
					System.IO.File.Move(sImageNameTN, sImageNameTNTemp);
					
					System.IO.File.Move(sImageNameD2, sImageNameD);
					System.IO.File.Move(sImageNameTN2, sImageNameTN);
					
					System.IO.File.Move(sImageNameDTemp, sImageNameD2);
					System.IO.File.Move(sImageNameTNTemp, sImageNameTN2);
					
					// Sprites still hold the old textures, so both are destroyed and then reloaded
					// from the renamed files.
					DestroyThumbnailImageForButton(draggedImageIndex);
					DestroyThumbnailImageForButton(hoveringImageIndex);
					
					LoadThumbnailImageForButton(draggedImageIndex);
					LoadThumbnailImageForButton(hoveringImageIndex);
				}
				else if(IsImageLoaded(draggedImageIndex))
				{						
					System.IO.File.Move(sImageNameD, sImageNameD2);
					System.IO.File.Move(sImageNameTN, sImageNameTN2);
					
					DestroyThumbnailImageForButton(draggedImageIndex);
					// The source files are gone now, so this re-enables the placeholder label and
					// marks the slot empty.
					CheckImageButtonTextAndCloseIcon(draggedImageIndex);
					
					LoadThumbnailImageForButton(hoveringImageIndex);
				}
			}
			
			InitDragDrop();
		}    	
    }

    /// <summary>
    /// Moves dragImage with the pointer and works out which slot, if any, is under it. Among the
    /// hovered objects, the last one that is an image slot wins. The close-button child is not in
    /// ImageButtons, so it maps to -1.
    /// </summary>
    public void ImageButtonDrag (PointerEventData eventData, UnityEngine.Object buttonObject)
    {    	    	
    	if(draggedGalleryIndex!=-1 && draggedImageIndex!=-1)
		{
			Vector2 pointerPosition;
			RectTransformUtility.ScreenPointToLocalPointInRectangle(ImagesPanel.GetComponent<RectTransform>(), eventData.position, cam, out pointerPosition);
		
			pointerPosition += dragOffset;
		
			dragImage.rectTransform.localPosition = pointerPosition;
		
			int iTempHoverIndex = -1;
		
			foreach(GameObject go in eventData.hovered)
			{
		    	if(go.GetComponent<Button>())
		    	{
		    		int iTemp = FindImageButtonIndex(go.GetComponent<Button>());
		    		
		    		if(iTemp!=-1)
		    		{
		    			iTempHoverIndex = iTemp;		    			
		    		}
		    	}
		    }
		   
		   if(hoveringImageIndex!=iTempHoverIndex)
		   {
		   		hoveringImageIndex = iTempHoverIndex;
		   		
		   		if(iTempHoverIndex!=-1)
		   		{
		   			Debug.Log("Hovering on ImageButton: "+iTempHoverIndex.ToString());
		   		}
		   		else
		   		{
		    		Debug.Log("Hovering on no ImageButton");
		    	}
		   }
		   
		}
    }   

	/// <summary>
	/// Frees the thumbnail textures of filled slots before destroying the slot objects, then
	/// empties the list. Called before a gallery's grid is rebuilt.
	/// </summary>
	private void RemoveAllImageButtons()
	{
		for(int i=0; i<ImageButtons.Count; i++)
		{		
			if(IsImageLoaded(i))
			{
				DestroyThumbnailImageForButton(i);
			}
			
			Destroy(ImageButtons[i].gameObject);
			Destroy(ImageButtons[i].GetComponent<Image>());
			Destroy(ImageButtons[i].GetComponent<Button>());
		}	
		
		ImageButtons.Clear();
	}
 
 	#endregion Image Default Handling
 	
	/// <summary>
	/// With no gallery definition, no rows are made and no gallery is selected. Otherwise the first
	/// gallery is selected, which needs at least one gallery row to exist.
	/// </summary>
	private void CreateButtons()
	{
		if(GalleryDefHandler.galleryDef!=null)
		{
			for(int i=0; i<GalleryDefHandler.galleryDef.sGalleries.Count; i++)
			{
				AddGalleryButton(GalleryDefHandler.galleryDef.sGalleries[i]);
			}
		}
		
		AdjustGalleriesPanelHeight();
		AdjustImagesPanelHeight();
		
		if(GalleryDefHandler.galleryDef!=null)
		{
			ExecuteGalleryButtonClick(0);
		}
	}
	
 	#region Help Handling
	
	/// <summary>
	/// Hides every page first so only the current one is visible.
	/// </summary>
	private void ActivateCurrentHelpPage()
	{
		for(int i=0; i<HelpPages.Length; i++)
		{
			HelpPages[i].gameObject.SetActive(false);
		}
		
		HelpPages[iCurrentHelpPage].gameObject.SetActive(true);
	}
	
	public void StartHelp()
	{
		HelpPanel.SetActive(true);
		
		ActivateCurrentHelpPage();
	}

	public void CloseHelp()
	{
		HelpPanel.SetActive(false);
	}
	
	/// <summary>
	/// With 3 pages, stepping forward from page 2 goes to page 0.
	/// </summary>
	public void NextHelpPage()
	{
		iCurrentHelpPage++;
	
		if(iCurrentHelpPage>=HelpPages.Length)
		{
			iCurrentHelpPage=0;
		}
		
		ActivateCurrentHelpPage();
	}
	
	/// <summary>
	/// With 3 pages, stepping back from page 0 goes to page 2.
	/// </summary>
	public void PrevHelpPage()
	{
		iCurrentHelpPage--;
	
		if(iCurrentHelpPage<0)
		{
			iCurrentHelpPage=HelpPages.Length-1;
		}
		
		ActivateCurrentHelpPage();
	}
	
 	#endregion Help Handling
 	
 	#region Start App Handling
 	
	/// <summary>
	/// A missing persistent data folder shows RetryPanel and stops here, before anything is loaded
	/// or built. A missing sDataPath is only logged. The gallery definition is loaded if its file
	/// exists and created otherwise, and only then are the buttons built from it.
	/// </summary>
	public void TryStartApp()
	{
		CA_Paths.SetPaths();
		
		if(System.IO.Directory.Exists(CA_Paths.sPersistentDataPath))
		{
			Debug.Log("sPersistentDataPath: " + CA_Paths.sPersistentDataPath + " exists");
			RetryPanel.SetActive(false);
		}
		else
		{
			Debug.Log("sPersistentDataPath: " + CA_Paths.sPersistentDataPath + " does not exist");
			RetryPanel.SetActive(true);
			return;
		}

		if(System.IO.Directory.Exists(CA_Paths.sDataPath))
		{
			Debug.Log("sDataPath: " + CA_Paths.sDataPath + " exists");
		}
		else
		{
			Debug.Log("sDataPath: " + CA_Paths.sDataPath + " does not exist");
		}

		if(System.IO.File.Exists(CA_Paths.sDataPath+"/"+GalleryDefHandler.cGalleryDefName))
		{
			Debug.Log("GalleryDef: " + CA_Paths.sDataPath+"/"+GalleryDefHandler.cGalleryDefName+" exists");
			GalleryDefHandler.LoadGalleryDef();
		}
		else
		{
			Debug.Log("GalleryDef: " + CA_Paths.sDataPath+"/"+GalleryDefHandler.cGalleryDefName+" does not exist");
			GalleryDefHandler.CreateDefaultGalleryDef();
		}
		
		CreateButtons();
	}

	/// <summary>
	/// Each time focus returns while RetryPanel is visible, a start retry is requested for the next
	/// Update.
	/// </summary>
	void OnApplicationFocus(bool focusStatus)
	{	
		if(focusStatus)
		{	
			Debug.Log("OnApplicationFocus " + focusStatus.ToString());
			
			applicationGotFocusCount++;
			
			if(applicationGotFocusCount>0 && RetryPanel.activeInHierarchy)
			{
				bRetryStartApp = true;
			}
		}    
	}
	
 	#endregion Start App Handling
 	
	/// <summary>
	/// The picker is initialised before TryStartApp, because gallery selection and clicks query its
	/// state.
	/// </summary>
	void Start () 
	{	
	    caImagePicker.Init();
	    
	    TryStartApp();	
	}
	
	/// <summary>
	/// When the picker reports it is finished, the chosen slot's thumbnail is loaded and the stored
	/// count updated. The picker is then asked to go idle, so this runs once per pick.
	/// </summary>
	void Update () 
	{			
		if(bRetryStartApp)
		{
			bRetryStartApp = false;
			TryStartApp();
		}
		
		if(caImagePicker.IsFinished())
		{
			LoadThumbnailImageForButton(iSelectedImageButtonIndex);
			UpdateImageCount();
			caImagePicker.TrySetIdle();
		}
	}
	
	/// <summary>
	/// Second Image below the slot is the close icon. It is hidden first and shown only when a
	/// thumbnail file exists and edit mode is on. The label is hidden exactly when the thumbnail
	/// file exists, which is the state IsImageLoaded reads.
	/// </summary>
	private void CheckImageButtonTextAndCloseIcon(int iImageButtonIndex)
	{
		string sImageName = GetFullImageFileName(iImageButtonIndex, true);
		bool bIsExisting = System.IO.File.Exists(sImageName);
		
		ImageButtons[iImageButtonIndex].GetComponentsInChildren<Image>()[1].enabled = false;

		if(bIsExisting)
		{
			ImageButtons[iImageButtonIndex].GetComponentInChildren<Text>().enabled = false;
		
			if(bEditMode)
			{
				ImageButtons[iImageButtonIndex].GetComponentsInChildren<Image>()[1].enabled = true;
			}
		}
		else
		{
			ImageButtons[iImageButtonIndex].GetComponentInChildren<Text>().enabled = true;
		}
	}
	
	
	/// <summary>
	/// The texture starts at 2x2 and LoadImage resizes it to the file's size. CA_Helper supplies
	/// the offset as a fraction of width and height, and the sprite is the square with side
	/// min(width, height) at that offset. A 300x200 image with offset (1/6, 0) gives the rect
	/// 50..250 by 0..200.
	/// </summary>
	private void LoadThumbnailImageForButton(int iImageButtonIndex)
	{
		string sImageName = GetFullImageFileName(iImageButtonIndex, true);
		bool bIsExisting = System.IO.File.Exists(sImageName);

		if(bIsExisting)
		{
			Texture2D myTexture = new Texture2D(2, 2);        
	        byte[] imageData = System.IO.File.ReadAllBytes(sImageName);
	        myTexture.LoadImage(imageData);
	        	        
	        int iMinSize = Mathf.Min(myTexture.width, myTexture.height);
	        
	        Vector2 vScale, vOffset;
	        CA_Helper.MakeThumbnailScaleAndOffset(myTexture, out vScale, out vOffset);
	        
	        Vector2 vOffsetReal = new Vector2(myTexture.width*vOffset.x, myTexture.height*vOffset.y);
	        
		    ImageButtons[iImageButtonIndex].image.sprite = Sprite.Create(myTexture, Rect.MinMaxRect(vOffsetReal.x, vOffsetReal.y, vOffsetReal.x + iMinSize, vOffsetReal.y + iMinSize), new Vector2(0, 0)); 
		}
		
		CheckImageButtonTextAndCloseIcon(iImageButtonIndex);
	}
	
	/// <summary>
	/// Destroys both the texture and the sprite so they are not kept in memory. The slot must have
	/// a sprite set.
	/// </summary>
	private void DestroyThumbnailImageForButton(int iIndex)
	{
		Destroy (ImageButtons[iIndex].image.sprite.texture);
		Destroy (ImageButtons[iIndex].image.sprite);
		ImageButtons[iIndex].image.sprite = null;
	}
	
	
	/// <summary>
	/// All gallery rows are reset to normal style and grey, then the chosen one is made bold and
	/// black. The selected index is set before the slots are built because every file-name lookup
	/// uses it. Slots are added and loaded one by one, so slot i matches image entry i. Edit mode
	/// is switched off afterwards so the new slots start without close icons.
	/// </summary>
	private void ExecuteGalleryButtonClick(int iIndex)
	{		
        foreach (Button button in GalleryButtons)
        {		
		    button.GetComponentInChildren<Text>().fontStyle = FontStyle.Normal;

            Image[] images = button.GetComponentsInChildren<Image>();
            images[1].color = new Color(0.75f, 0.75f, 0.75f); // grigio nn selezionato
        }
			
		InitDragDrop();
        	
		RemoveAllImageButtons();
			
        GalleryButtons[iIndex].GetComponentInChildren<Text>().fontStyle = FontStyle.Bold;

        Image[] selectedImages = GalleryButtons[iIndex].GetComponentsInChildren<Image>();
        selectedImages[1].color = Color.black; // nero : selezionato
        
        iSelectedGalleryButtonIndex = iIndex;
                
        for(int i=0; i<GalleryDefHandler.galleryDef.sGalleries[iIndex].sImages.Count; i++)
        {
        	AddImageButton(GalleryDefHandler.galleryDef.sGalleries[iIndex].sImages[i]);
        	LoadThumbnailImageForButton(i);
        }
        
        if(bEditMode)
        {	
        	ToggleEditMode();
        }
        
        AdjustImagesPanelHeight();
	}
	
	/// <summary>
	/// Clicks are ignored while the picker is busy, so the selection cannot change during a pick.
	/// </summary>
	public void GalleryButtonClicked(UnityEngine.Object buttonObject)
	{
		Button button = (Button)buttonObject;
		
		int iIndex = -1;
	
		for(int i=0; i<GalleryButtons.Count; i++)
		{
			if(GalleryButtons[i]==button)
			{
				iIndex = i;
			}
		
		}
		
		if(iIndex!=-1)
		{
			if(caImagePicker.IsIdle())
			{
				ExecuteGalleryButtonClick(iIndex);
			}
		}	
	}
	
	/// <summary>
	/// Creates the selected gallery's folder under sDataPath if missing, before the picker is given
	/// that path.
	/// </summary>
	private void CheckCreateGalleryPath()
	{
		string sGalleryPath = GalleryDefHandler.galleryDef.sGalleries[iSelectedGalleryButtonIndex].GetPathName();
        string sPath = CA_Paths.sDataPath+"/"+sGalleryPath;

        if(!System.IO.Directory.Exists(sPath))
        {
        	System.IO.Directory.CreateDirectory(sPath);
        }
	}
	
	/// <summary>
	/// Paths resolve through GalleryDefHandler for the selected gallery; the last argument picks
	/// the normal name here and the temporary name in the variant below.
	/// </summary>
	private string GetFullImageFileName(int iImageButtonIndex, bool bThumbnail)
	{
		return GalleryDefHandler.GetFullImageFileName(iSelectedGalleryButtonIndex, iImageButtonIndex, bThumbnail, false);
	}
	
	private string GetFullImageFileNameTemp(int iImageButtonIndex, bool bThumbnail)
	{
		return GalleryDefHandler.GetFullImageFileName(iSelectedGalleryButtonIndex, iImageButtonIndex, bThumbnail, true);
	}
	
	/// <summary>
	/// Returns a slot's thumbnail and full-size paths, each paired with the same path plus a "
	/// (Deleted)" suffix.
	/// </summary>
	private void MakeImageNames(int iImageButtonIndex, out string sImageNameTN, out string sImageNameDeletedTN, out string sImageName, out string sImageNameDeleted)
	{		
		sImageNameTN = GetFullImageFileName(iImageButtonIndex, true);
	    sImageNameDeletedTN = sImageNameTN + " (Deleted)";

	    sImageName = GetFullImageFileName(iImageButtonIndex, false);
	    sImageNameDeleted = sImageName + " (Deleted)";
	}

	/// <summary>
	/// Nothing happens unless both files exist. After deleting them, the sprite is freed, the slot
	/// is marked empty and the new count is saved.
	/// </summary>
	private void DeleteImage(int iIndex)
	{
		string sImageNameTN, sImageNameDeletedTN, sImageName, sImageNameDeleted;
	
		MakeImageNames(iIndex, out sImageNameTN, out sImageNameDeletedTN, out sImageName, out sImageNameDeleted);
	
		if(System.IO.File.Exists(sImageName) && System.IO.File.Exists(sImageNameTN))
		{	
		    System.IO.File.Delete(sImageNameTN);
		    System.IO.File.Delete(sImageName);
        	
        	DestroyThumbnailImageForButton(iIndex);
        	CheckImageButtonTextAndCloseIcon(iIndex);
        	UpdateImageCount();
        }
	}
	
	/// <summary>
	/// A slot counts as filled when its placeholder label is disabled.
	/// </summary>
	private bool IsImageLoaded(int iIndex)
	{
		return !ImageButtons[iIndex].GetComponentInChildren<Text>().enabled;
	}

	
    /// <summary>
    /// Counts filled slots and saves that number as the selected gallery's iImageCount.
    /// </summary>
    private void UpdateImageCount()
    {
    	int iCountLoadedImages = 0;
    	
        for(int i=0; i<ImageButtons.Count; i++)
        {   
        	if(IsImageLoaded(i))
        	{	
        		iCountLoadedImages++;
        	}
		}
		
		GalleryDefHandler.galleryDef.sGalleries[iSelectedGalleryButtonIndex].iImageCount = iCountLoadedImages;
		GalleryDefHandler.OverwriteGalleryDef();
	}
	
	/// <summary>
	/// When the deletion leaves the gallery with no images, edit mode is switched off.
	/// </summary>
	private void ExecuteImageButtonCloseButtonClick(int iIndex)
	{
        DeleteImage(iIndex);
        
        // no more images
		 if(GalleryDefHandler.galleryDef.sGalleries[iSelectedGalleryButtonIndex].iImageCount==0)
		 {
			ToggleEditMode();
		}
	}
	
	/// <summary>
	/// Records the slot so Update can load its thumbnail later. The picker then gets the gallery
	/// folder and the entry's full-size and thumbnail file names.
	/// </summary>
	private void ExecuteImageButtonClick(int iIndex)
	{
        iSelectedImageButtonIndex = iIndex;

        CheckCreateGalleryPath();
                    
        string sGalleryPath = GalleryDefHandler.galleryDef.sGalleries[iSelectedGalleryButtonIndex].GetPathName();
        string sPath = CA_Paths.sDataPath+"/"+sGalleryPath;   
        string sImageName = GalleryDefHandler.galleryDef.sGalleries[iSelectedGalleryButtonIndex].sImages[iIndex].GetFileName();
        string sImageNameTN = GalleryDefHandler.galleryDef.sGalleries[iSelectedGalleryButtonIndex].sImages[iIndex].GetFileNameThumbnail();
		
		caImagePicker.GetImage(sPath, sImageName, sImageNameTN);
    }
	/// <summary>
	/// Returns the position of the button in ImageButtons, or -1 when it is not a slot.
	/// </summary>
	private int FindImageButtonIndex(UnityEngine.Object buttonObject)
	{
		Button button = (Button)buttonObject;
		
		int iIndex = -1;
	
		for(int i=0; i<ImageButtons.Count; i++)
		{
			if(ImageButtons[i]==button)
			{
				iIndex = i;
			}
		
		}
		
		return iIndex;
	}
	
	
	/// <summary>
	/// Deletes only a filled slot, and only while the picker is idle.
	/// </summary>
	public void ImageButtonCloseButtonClicked(UnityEngine.Object buttonObject)
	{
		int iIndex = FindImageButtonIndex(buttonObject);
	
		if(IsImageLoaded(iIndex))
		{		
			if(iIndex!=-1)
			{
				if(caImagePicker.IsIdle())
				{
					ExecuteImageButtonCloseButtonClick(iIndex);
				}
			}
		}
	}
	
	/// <summary>
	/// Loops over the gallery's image entries, which match the slots one to one because each entry
	/// got one slot.
	/// </summary>
	private void ToggleEditMode()
	{
		bEditMode = !bEditMode;
		
		for(int i=0; i<GalleryDefHandler.galleryDef.sGalleries[iSelectedGalleryButtonIndex].sImages.Count; i++)
		{
			CheckImageButtonTextAndCloseIcon(i);
		}
	}
	
	/// <summary>
	/// An empty slot leaves edit mode if it is on, and otherwise opens the picker when idle. A
	/// filled slot toggles edit mode.
	/// </summary>
	public void ImageButtonClicked(UnityEngine.Object buttonObject)
	{
		int iIndex = FindImageButtonIndex(buttonObject);
		
		if(!IsImageLoaded(iIndex))
		{		
			if(bEditMode)
			{
				ToggleEditMode();
			}
			else
			{				
				if(iIndex!=-1)
				{
					if(caImagePicker.IsIdle())
					{
						ExecuteImageButtonClick(iIndex);							
					}
				}		
			}
		}
		else
		{
			ToggleEditMode();
		}
	}
	
}
