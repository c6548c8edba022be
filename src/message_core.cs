using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// The message scene (object "Message"): lists the received messages with reply and delete
/// buttons, and sends messages typed in its own input window (to the chosen ids, or to every
/// friend when none is chosen) or in the common input popup.
/// </summary>
public class message_core : MonoBehaviour {
	public GameObject messagePrefab;	// a row: TextMesh "name", "time", "text"; message_button "reply", "delete"
	public Transform listSpot;
	public GameObject inputWindow;	// its send button is a message_button "message_send_target"
	public GUIStyle inputStyle = new GUIStyle();
	[HideInInspector]
	public bool canInput;
	[HideInInspector]
	public string msgStr = string.Empty;
	[HideInInspector]
	public List<string> sendingIdList = new List<string>();
	List<GameObject> objectList = new List<GameObject>();
	Vector3 originPos;
	GameManager GM;

	void Awake(){
		GM = GameObject.FindGameObjectWithTag("GAMEMASTER").GetComponent<GameManager>();
		originPos = listSpot.position;
		inputWindow.SetActive(false);
	}

	IEnumerator Start(){
		yield return StartCoroutine(GM.network(Constains.networkType.postMessageList));
		yield return StartCoroutine(initMessageList());
		GM.showFiveRocksPlacement("OnMessage");
		GM.setLoadingScreen(false);
	}

	void OnGUI(){
		// GUI fields draw over everything, so the field shows only while the window is open.
		if(canInput){
			inputStyle.fontSize = CommonFunc.calcFontSize(23);
			msgStr = GUI.TextField(CommonFunc.calcScreenRect(453, 280, 440, 64), msgStr, 40, inputStyle);
		}
	}

	IEnumerator initMessageList(){
		yield return null;
		foreach(GameObject node in objectList){
			Destroy(node);
		}
		objectList.Clear();
		listSpot.position = originPos;
		for(int i=0; i<GM.GM.messageList.Count; i++){
			Constains.messageStruct message = GM.GM.messageList[i];
			GameObject node = Instantiate(messagePrefab) as GameObject;
			node.name = message.messageID.ToString();
			node.transform.parent = listSpot;
			node.transform.position = originPos + new Vector3(0, -130 * i);
			node.transform.FindChild("name").GetComponent<TextMesh>().text = message.messageUserName;
			try{
				node.transform.FindChild("time").GetComponent<TextMesh>().text = string.Format("{0:yyyy-MM-dd HH:mm}", CommonFunc.UnixTimeStampToDateTime(double.Parse(message.messageTime)));
			}catch{
				node.transform.FindChild("time").GetComponent<TextMesh>().text = message.messageTime;
			}
			node.transform.FindChild("text").GetComponent<TextMesh>().text = CommonFunc.wrapLine(node.transform.FindChild("text").gameObject, message.messageText, 650, false);
			node.transform.FindChild("reply").GetComponent<message_button>().menuFuncValue = message.messageFromID;
			node.transform.FindChild("delete").GetComponent<message_button>().menuFuncValue = message.messageID.ToString();
			objectList.Add(node);
		}
		// Past four rows the list scrolls, as the gift box does.
		if(objectList.Count > 4){
			listSpot.GetComponent<BoxCollider>().size = new Vector3(1050, objectList.Count * 130, 1);
			listSpot.GetComponent<BoxCollider>().center = new Vector3(450, -(objectList.Count * 130 / 2));
			listSpot.GetComponent<SmoothMove>().limitXStart = listSpot.position.x;
			listSpot.GetComponent<SmoothMove>().limitXEnd = listSpot.position.x;
			listSpot.GetComponent<SmoothMove>().limitYStart = listSpot.position.y;
			listSpot.GetComponent<SmoothMove>().limitYEnd = Mathf.Clamp(listSpot.position.y + (objectList.Count - 1) * 130, 0, 20000);
		}
	}

	/// <summary>
	/// Opens the input window empty; a reply keeps the id its button added, "send all" clears them.
	/// </summary>
	public void openInputPopup(string func, string value){
		if(func == "message_send_all"){
			sendingIdList.Clear();
		}
		msgStr = string.Empty;
		inputWindow.SetActive(true);
		canInput = true;
	}

	/// <summary>
	/// Text from the common input popup goes to the chosen ids, or to every friend.
	/// </summary>
	public void checkMessage(string msg){
		doSendMessage("target", msg);
	}

	/// <summary>
	/// A message with a banned word only raises a warning and is never sent, as in
	/// office_main_core.changeCatchPhrase.
	/// </summary>
	public void doSendMessage(string target, string msg){
		if(GM.CheckBannedWordContain(msg)){
			GameObject popupObject = Instantiate(GM.popupPrefab) as GameObject;
			popupObject.GetComponent<CommonPopupCore>().initPopup(CommonPopupCore.popupType.OK, "warning", StringManager.getString("common_11"));
			popupObject.GetComponent<CommonPopupCore>().buttonCancel.SetActive(false);
			return;
		}
		StartCoroutine(sendMessage(target, msg));
	}

	IEnumerator sendMessage(string target, string msg){
		canInput = false;
		if(target == "all" || sendingIdList.Count == 0){
			yield return StartCoroutine(GM.network(Constains.networkType.postSendMessageAll, msg));
		}else{
			yield return StartCoroutine(GM.network(Constains.networkType.postSendMessage, msg, string.Join(",", sendingIdList.ToArray())));
		}
		// After an error the window stays open with the text kept.
		if(GM.getNetworkError()){
			canInput = inputWindow.activeSelf;
			yield break;
		}
		sendingIdList.Clear();
		inputWindow.SetActive(false);
		GameObject popupObject = Instantiate(GM.popupPrefab) as GameObject;
		popupObject.GetComponent<CommonPopupCore>().initPopup(CommonPopupCore.popupType.OK, "warning", StringManager.getString("officeFriend_1"));
		popupObject.GetComponent<CommonPopupCore>().buttonCancel.SetActive(false);
		yield return StartCoroutine(GM.network(Constains.networkType.postMessageList));
		yield return StartCoroutine(initMessageList());
	}

	public void deleteMessage(string messageID){
		StartCoroutine(doDeleteMessage(messageID));
	}

	IEnumerator doDeleteMessage(string messageID){
		// The delete request fetches the list again itself.
		yield return StartCoroutine(GM.network(Constains.networkType.postDeleteMessage, messageID));
		if(!GM.getNetworkError()){
			yield return StartCoroutine(initMessageList());
		}
	}
}
