/*
 * Base class for popups. initPopup fills in the subject sprite and the wrapped body text, and sets
 * up the buttons by popup type, including the accept button's CommonPopupButton action and value.
 * For text-input popups, OnGUI draws an IMGUI text field whose length limit depends on the
 * function. Update cleans the typed text every frame, also by function, so CommonPopupButton reads
 * an already normalized popupInputText. OnDestroy plays a closing sound and restarts audio when
 * audioRestart is set.
 */
using UnityEngine;
using System.Collections.Generic;

public class CommonPopupCore : MonoBehaviour {
	public enum popupType{
		OK = 0,
		InputText,
		Itemshop,
		PaymentSelect,
		Error
	};
	public SpriteRenderer secretaryImage;
	public GameObject buttonAccept;
	public GameObject buttonBuy;
	public GameObject buttonCancel;
	public GameObject objectSubject;
	public GameObject objectTextContents;
	public SpriteRenderer objectInputField;
	public SpriteRenderer screenMask;
	public popupType popupNowType;
	public Sprite inputOKSprite;
	public List<Sprite> subjectSprites;
	public Sprite[] inputFieldSprites;
	public Sprite[] errorButtons;
	public GUIStyle popupStyle;
	
	[HideInInspector]
	public bool audioRestart;
	/// <summary>
	/// Set only by InputText popups; it selects both the field length limit in OnGUI and the
	/// cleanup done in Update.
	/// </summary>
	private string function;
	[HideInInspector]
	public string popupInputText = string.Empty;
	protected Rect popupInputTextRect;
	protected GameManager GM;
	// Use this for initialization
	protected virtual void Awake () {
		// Sets defaults that apply until initPopup runs: a half-transparent mask, a hidden
		// secretary and input field, and placeholder text that initPopup replaces.
		GM = GameObject.FindGameObjectWithTag("GAMEMASTER").GetComponent<GameManager>();
		screenMask.color = new Color(1,1,1,0.5f);
		screenMask.enabled = true;
		if(secretaryImage){
			secretaryImage.enabled = false;
		}
		if(objectInputField){
			objectInputField.enabled = false;
		}
		if(objectTextContents){
			objectTextContents.GetComponent<TextMesh> ().text = "Unknown Error.";
		}
	}

	protected virtual void Start(){
		// The secretary image is shown only when GameManager holds a first popup sprite.
		if(GM.SDPopupSprites[0]){
			secretaryImage.sprite = GM.SDPopupSprites[0];
			secretaryImage.enabled = true;
		}
	}
	
	// Update is called once per frame
	protected virtual void Update () {
		// Runs every frame, so tabs and line breaks typed into the field vanish almost at once.
		// Catchphrase and message text is converted, then stripped, then passed to textLineChange
		// with 16. Unit names and user searches are stripped first and converted after. All other
		// functions are only stripped.
		if(popupInputText != null && popupInputText != string.Empty && popupInputText != string.Empty){
			if(function == "catchphrasechange"){
				popupInputText = CommonFunc.textLineChange( CommonFunc.convertStringHtoF(popupInputText).Replace("\t",string.Empty).Replace("\r",string.Empty).Replace("\n",string.Empty).Trim(), 16);
			}else if(function == "inputmessage"){
				popupInputText = CommonFunc.textLineChange( CommonFunc.convertStringHtoF(popupInputText).Replace("\t",string.Empty).Replace("\r",string.Empty).Replace("\n",string.Empty).Trim(), 16);
			}else if(function == "inputunitname"){
				popupInputText =  CommonFunc.convertStringHtoF(popupInputText.Replace("\t",string.Empty).Replace("\r",string.Empty).Replace("\n",string.Empty).Trim());
			}else if(function == "searchuser"){
				popupInputText = CommonFunc.convertStringHtoF(popupInputText.Replace("\t",string.Empty).Replace("\r",string.Empty).Replace("\n",string.Empty).Trim());
			}else{
				popupInputText = popupInputText.Replace("\t",string.Empty).Replace("\r",string.Empty).Replace("\n",string.Empty).Trim();
			}
		}else{
			// Null becomes empty here, so after one frame readers never see null.
			popupInputText = string.Empty;
		}
	}

	protected virtual  void OnGUI(){
		// Only InputText popups draw a field, and only for the functions listed. Unit names are
		// capped at 11 characters, catchphrases and messages at 40, and the rest at 15.
		if(popupNowType == popupType.InputText){
			popupStyle.fontSize = CommonFunc.calcFontSize(23);
			if(popupInputText == null){
				popupInputText = string.Empty;
			}
			if(function == "catchphrasechange"){
				popupInputText = GUI.TextField(popupInputTextRect, popupInputText, 40, popupStyle);
			}else if(function == "inputmessage"){
				popupInputText = GUI.TextField(popupInputTextRect, popupInputText, 40, popupStyle);
			}else if(function == "inputunitname"){
				popupInputText = GUI.TextField(popupInputTextRect, popupInputText, 11, popupStyle);
			}else if(function == "sendeventcode"){
				popupInputText = GUI.TextField(popupInputTextRect, popupInputText, 15, popupStyle);
			}else if(function == "searchuser"){
				popupInputText = GUI.TextField(popupInputTextRect, popupInputText, 15, popupStyle);
			}else if(function == "inputnickname"){
				popupInputText = GUI.TextField(popupInputTextRect, popupInputText, 15, popupStyle);
			}else if(function == "inputRhythmDelay"){
				popupInputText = GUI.TextField(popupInputTextRect, popupInputText, 15, popupStyle);
			}
		}
	}

	public void initPopup(popupType type, string subject, string contents){
		initPopup (type, subject, contents, null, null);
	}

	public void initPopup(popupType type, string subject, string contents, string function){
		initPopup (type, subject, contents, function, null);
	}
	
	public void initPopup(popupType type, string subject, string contents, string function, string functionValue){
		GM.AM.PlayAudioOnce("SE_SYSTEM_12");

		// The secretary sprite shows only when the user has a secretary card and the card list is
		// loaded.
		if(GM.GM.User.secretary_card > 0 && GM.GM.CardList != null){
			secretaryImage.sprite = GM.SDPopupSprites[0];
			secretaryImage.enabled = true;
		}

		if(subject != string.Empty){
			// Looks up the sprite named "ui_popup_text_" plus subject. A missing name sets the
			// sprite to null, and any exception from the lookup is ignored.
			try{objectSubject.GetComponent<SpriteRenderer>().sprite = subjectSprites.Find(x => x.name == "ui_popup_text_"+subject);}catch{}
		}

		string text = string.Empty;
		if(contents != null){
			// A literal backslash-n pair in contents becomes a real line break before the text is
			// wrapped to width 485.
			text = contents.Replace ("\\n", "\n");
		}
		objectTextContents.GetComponent<TextMesh>().text = CommonFunc.wrapLine(objectTextContents, text, 485, false);
		switch(type){
			case popupType.OK:
				break;
			
			case popupType.InputText:
				objectInputField.enabled = true;
				buttonAccept.GetComponent<SpriteRenderer>().sprite = inputOKSprite;
				if(function == "catchphrasechange" || function == "inputmessage"){
					objectInputField.sprite = inputFieldSprites[0];
					popupInputTextRect = CommonFunc.calcScreenRect(453, 280, 440, 64);
				}else{
					objectInputField.sprite = inputFieldSprites[1];
					popupInputTextRect = CommonFunc.calcScreenRect(453, 287, 440, 64);
				}
				popupNowType = type;
				this.function = function;
				break;
			// PaymentSelect and Itemshop return early: they copy functionValue to both the buy and
			// accept buttons and leave the accept button's menuFunc as it already was.
			case popupType.PaymentSelect:
				buttonBuy.GetComponent<CommonPopupButton>().menuFuncValue = functionValue;
				buttonAccept.GetComponent<CommonPopupButton>().menuFuncValue = functionValue;
				return;
			case popupType.Itemshop:
				// Itemshop rewraps the raw contents at width 380, without the backslash-n
				// conversion done above.
				objectTextContents.GetComponent<TextMesh>().text = CommonFunc.wrapLine(objectTextContents, contents, 380, false);
				buttonBuy.GetComponent<CommonPopupButton>().menuFuncValue = functionValue;
				buttonAccept.GetComponent<CommonPopupButton>().menuFuncValue = functionValue;
				return;
			case popupType.Error:
				// Error popups turn the cancel button into network_Close and swap both button
				// sprites; the accept button still gets the function below.
				buttonCancel.GetComponent<CommonPopupButton>().menuFunc = "network_Close";
				buttonCancel.GetComponent<SpriteRenderer>().sprite = errorButtons[0];
				buttonAccept.GetComponent<SpriteRenderer>().sprite = errorButtons[1];
				break;
		}

		// Reached only by OK, InputText and Error. The accept action is overwritten even when
		// function is null, which CommonPopupButton treats as close-only.
		buttonAccept.GetComponent<CommonPopupButton>().menuFunc = function;
		buttonAccept.GetComponent<CommonPopupButton>().menuFuncValue = functionValue;
	}

	protected void OnDestroy(){
		GM.AM.PlayAudioOnce("SE_SYSTEM_13");
		if(audioRestart){
			GM.AM.StartAudio();
		}
	}
	
}
