/*
 * Builds the scout result screen: after fetching cards and loading bundles, it lays out new
 * character cards followed by item cards in a scrollable 7-column grid. In eject mode the player
 * ticks character cards, whose ids collect in ejectCardList. checkEjectCard warns or confirms with
 * a computed value, and ejectCards posts the ids, drops them from local card data and rebuilds the
 * grid. Outside the tutorial it then offers a voice download for first-time cards.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.IO;

public class Scout_result_core : MonoBehaviour {
	public GameObject characterCardPrefab;
	public Transform listSpot;
	public characterList_barControl barControl;
	public Scout_result_buttonControl buttonControl;

	public SpriteRenderer topTitle;
	public Sprite[] titleSprites;
	public TextMesh topDesc;
	public TextMesh topResult;
	public TextMesh topResultCount;
	public SpriteRenderer topResultBox;

	private List<GameObject> objList;
	private Vector3 originPos;
	private Vector3 originListPos;
	/// <summary>
	/// Filled once in Awake from the newCards entries whose card_id is 1; resetList rebuilds item
	/// cards from this same list.
	/// </summary>
	private List<Constains.cardStruct> itemCardList;
	/// <summary>
	/// Character cards: entries whose card_id is neither 0 nor 1, refilled on every initScoutResult
	/// call.
	/// </summary>
	private List<Constains.cardStruct> charCardList;
	/// <summary>
	/// Number of character cards only; item cards are not counted, and the top result text shows
	/// this number.
	/// </summary>
	private int cardCount;
	 private GameManager GM;

	/// <summary>
	/// Ids of checked cards as strings, matched against cardStruct.id.ToString(); cleared when
	/// eject mode starts.
	/// </summary>
	[HideInInspector]
	public List<string> ejectCardList;
	/// <summary>
	/// Value computed by the confirmation step and sent with the eject event after a successful
	/// post.
	/// </summary>
	private int frocksValue;

	private bool canDownload;

	void Awake () {
		GM = GameObject.FindGameObjectWithTag("GAMEMASTER").GetComponent<GameManager>();
		objList = new List<GameObject>();	//リスト内に生成したObjectを入れるList
		originPos = new Vector3(listSpot.position.x+65,listSpot.position.y-95);	//リストの始点
		originListPos = listSpot.position;

		ejectCardList = new List<string>();

		itemCardList = GM.GM.Gamedata.newCards.FindAll(x => x.card_id==1);	//アイテムだけ抜いたもの
		charCardList = new List<Constains.cardStruct>();	//キャラだけ抜いたもの
		cardCount = 0;
		canDownload = false;
	}

	/* リスト内のポジションの設定
	 * 1行7枚表示のため、
	 * 145*190の間隔である
	 */
	private Vector2 setItemObjectPosition(int i)
	{
		int posx,posy;
		posx = 0;
		posy = 0;
		// Seven columns 145 apart and rows 190 apart going down: i=9 is column 2, row 1, giving
		// originPos.x+290 and originPos.y-190.
		posx = Mathf.FloorToInt(originPos.x) + (i%7) * 145;
		posy = Mathf.FloorToInt(originPos.y) - (Mathf.FloorToInt(i/7) * 190);
		return new Vector2(posx,posy);
	}


	IEnumerator Start () {
		yield return StartCoroutine(GM.network(Constains.networkType.getCards));

		yield return StartCoroutine(GM.loadAssetBundle("shopitem.unity3d"));
		yield return StartCoroutine(initScoutResult());
		GM.setLoadingScreen(false);

		//チュートリアル以外で新しいカードがあればボイスのダウンロードを確認する
		if( !GM.tutorial ) {
			if( canDownload ) {
				checkDownloadNeed();
			}
		}
	}

	IEnumerator initScoutResult()
	{
		yield return null;
		
		// Relies on Start having loaded this bundle; it supplies the item card images.
		AssetBundle ImageAsset = AssetBundleManager.getAssetBundle("shopitem.unity3d",1);

		//キャラクターカードの作成
		charCardList = GM.GM.Gamedata.newCards.FindAll(x => x.card_id!=0 && x.card_id!=1);
		cardCount = charCardList.Count;

		for( int i=0; i<cardCount; i++ ) {	//獲得したカードのassetBundle読み込み
			// Special cards load the bundle with an s before the _card_small suffix, e.g. card_id
			// 12 gives 12s_card_small.unity3d.
			if( charCardList[i].is_special ) {
				yield return StartCoroutine(GM.loadAssetBundle(charCardList[i].card_id+"s_card_small.unity3d"));
			} else {
				yield return StartCoroutine(GM.loadAssetBundle(charCardList[i].card_id+"_card_small.unity3d"));
			}
		}
		for( int i=0; i<cardCount; i++ ) {	//カードの作成
			GameObject card = (GameObject)Instantiate(characterCardPrefab);
			card.transform.parent = listSpot;
			card.transform.position = setItemObjectPosition(i);
			card.GetComponent<CommonCardSmall>().initCard(charCardList[i]);
			card.GetComponent<CommonCardSmall>().setDataVisible(false);
			if( charCardList[i].firstScout ) {
				//見つけた時にはNEWをつけて、キャラ選択でNEWを消してあげる
				card.GetComponent<Scout_characterCard>().newCardVisible(true);
				canDownload = true;
			}
			// The card id string is the key that eject selection and removal later compare
			// against.
			card.GetComponent<Scout_characterCard>().menuFuncValue = charCardList[i].id.ToString();
			card.name = charCardList[i].id.ToString();

			objList.Add(card);
		}
		//アイテムカードの作成
		for( int i=0; i<itemCardList.Count; i++) {
			GameObject card = (GameObject)Instantiate(characterCardPrefab);
			card.transform.parent = listSpot;
			// Item cards continue the grid right after the characters, at index cardCount+i.
			card.transform.position = setItemObjectPosition(cardCount+i);
			card.GetComponent<CommonCardSmall>().CardImageObject.sprite = GM.getAssetBundleSprite(ImageAsset,"ui_shop_card_item_"+itemCardList[i].id);
			card.GetComponent<CommonCardSmall>().initItemCard();

			// The value "0" marks item cards, which changeEjectMode leaves without a checkbox and
			// with the collider off.
			card.GetComponent<Scout_characterCard>().menuFuncValue = "0";
			card.GetComponent<BoxCollider>().enabled = false;

			objList.Add(card);
		}

		//リストのサイズ変更
		if( cardCount+itemCardList.Count > 14 ) {
			// With 20 cards, 20/7 is 2, so height is (2+1)*210=630 and the center sits at -315,
			// spanning downward from the list origin.
			listSpot.GetComponent<BoxCollider>().size = new Vector3(6*180,
			                                                        (Mathf.FloorToInt(objList.Count/7)+1)*210,
			                                                        1);
			listSpot.GetComponent<BoxCollider>().center = new Vector3(500,	//該当するリストの終わり位置にあわせる
			                                                          -(Mathf.FloorToInt(objList.Count/7)+1)*210/2,
			                                                          0);
			// X start and end are equal, so the list only scrolls vertically.
			listSpot.GetComponent<SmoothMove>().limitXStart = listSpot.transform.position.x;
			listSpot.GetComponent<SmoothMove>().limitXEnd = listSpot.transform.position.x;
			listSpot.GetComponent<SmoothMove>().limitYStart = listSpot.transform.position.y;
			// The scroll range grows by 195 per full row, e.g. 20 cards add 390, clamped to
			// 0..30000.
			listSpot.GetComponent<SmoothMove>().limitYEnd = Mathf.Clamp(listSpot.GetComponent<SmoothMove>().limitYStart+(Mathf.FloorToInt(objList.Count/7))*195,
			                                                            0,
			                                                            30000);
		}

		setTopText(false);
	}

	private void resetList()
	{
		foreach( GameObject i in objList ) {
			Destroy(i);
		}
		objList.Clear();
		listSpot.position = originListPos;
		// The rebuild re-filters newCards, which ejectCards has already shrunk.
		StartCoroutine(initScoutResult());
	}

	//TOPのタイトルを設定する
	private void setTopText(bool ejectmode)
	{
		if( !ejectmode ) {	//レア以外モード
			topResultBox.enabled = true;
			topTitle.sprite = titleSprites[0];
			topDesc.text = "";
			topResultCount.text = StringManager.getString("scoutResult_2", new string[]{cardCount.ToString()});
		} else {	//レアアイテム削除モード
			topResultBox.enabled = false;
			topTitle.sprite = titleSprites[1];
			topDesc.text = StringManager.getString("scoutResult_4");
			topResultCount.text = "";
		}
	}

	//EjectCard選択モードになる時の処理
	public void changeEjectMode(bool onoff)
	{
		//選択モードになるのでチェックボックスの表示・非表示を切り替え、
		//選択できるかどうかも切り替える
		foreach( GameObject i in objList ) {
			if( i.GetComponent<Scout_characterCard>().menuFuncValue != "0" ) {	//アイテムは見えないままにする
				i.GetComponent<Scout_characterCard>().checkerVisible(onoff);	//チェックボックスの変更
				i.GetComponent<BoxCollider>().enabled = onoff;
			}
		}

		if( onoff ) {	//選択モードの開始処理
			// Only entering the mode clears the selection; leaving it keeps the ids as they were.
			ejectCardList.Clear();
		}
		setTopText(onoff);
		StartCoroutine(buttonControl.moveEjectPosition(onoff));
	}

	//中Cardでの処理　選択したカードならカード情報をリストに入れ、選択を外したならリストから消す
	public void selectEjectCard(bool inout, string id)
	{
		if( inout ) {	//選択した
			// These checks keep the list free of duplicates, and removing an id that was never
			// added does nothing.
			if( !ejectCardList.Contains(id) ) {
				ejectCardList.Add(id);
			}
		} else {	//選択を消した
			if( ejectCardList.Contains(id) ) {
				ejectCardList.Remove(id);
			}
		}
	}

	//ejectボタンを押した時の処理
	//ejectリストの有無・チェックモードかどうか
	public void checkEjectCard(bool check)
	{
		if( ejectCardList.Count>0 ) {
			if( check ) {
				int checkFrocks = 0;
				for( int i=0; i<ejectCardList.Count; i++ ) {
					// Each card adds 2^(tier-1)*500: tier 1 adds 500 and tier 3 adds 2000, so
					// those two together give 2500.
					checkFrocks += (int)(Mathf.Pow(2,
					                               GM.GM.Gamedata.newCards.Find(x => x.id.ToString()==ejectCardList[i]).tier-1
					                               )
					                     * 500);
				}
				// Kept for ejectCards, which sends it once the server accepts the removal.
				frocksValue = checkFrocks;
				GameObject popupObject = (GameObject)Instantiate(GM.popupPrefab);

				popupObject.GetComponent<CommonPopupCore>().initPopup(CommonPopupCore.popupType.OK,
				                                                      "warning",
				                                                      StringManager.getString("scoutResult_8",
				                                                                              new string[]{ejectCardList.Count.ToString(),
				                                                                                           checkFrocks.ToString()}),
				                                                      "scout_result_eject_checked");
			} else {
				StartCoroutine(ejectCards());
			}
		} else {
			GameObject popupObject = (GameObject)Instantiate(GM.popupPrefab);
			popupObject.GetComponent<CommonPopupCore>().initPopup(CommonPopupCore.popupType.OK,
			                                                      "warning",
			                                                      StringManager.getString("scoutResult_7"));
		}
		
	}

	//ejectにチェックが入っているカードを全部消す処理
	public IEnumerator ejectCards()
	{
		// Ids are joined with commas and no trailing comma: ["12","45"] becomes "12,45".
		string cards = string.Empty;
		for( int i=0; i<ejectCardList.Count; i++ ) {
			cards += ejectCardList[i];
			if( i<ejectCardList.Count-1 ) {
				cards += ",";
			}
		}

		yield return StartCoroutine(GM.network(Constains.networkType.postEjectCards,cards));
		// On a network error nothing local changes: the mode stays on and the selection is kept.
		if( !GM.getNetworkError() ) {
			//削除前にFiveRocksへイベントを送る
			GM.sendFiveRocksValueEvent("GD",
			                           "Eject",
			                           frocksValue,
			                           false,
			                           "Scout");

			//ローカルデータの削除を行う
			for( int i=0; i<ejectCardList.Count; i++ ) {
				// Each sent id is looked up and removed from newCards so the rebuilt list no
				// longer shows it.
				Constains.cardStruct delete;
				delete = GM.GM.Gamedata.newCards.Find(x => x.id.ToString()==ejectCardList[i]);
				if( GM.GM.Gamedata.newCards.Contains(delete) ) {
					GM.GM.Gamedata.newCards.Remove(delete);
				}
			}
			GameObject popupObject = (GameObject)Instantiate(GM.popupPrefab);
			popupObject.GetComponent<CommonPopupCore>().initPopup(CommonPopupCore.popupType.OK,
			                                                      "warning",
				                                                  StringManager.getString("scoutResult_5", new string[]{ejectCardList.Count.ToString()}));

			//結果表示に戻った時の処理をもう一度行う
			changeEjectMode(false);
			// changeEjectMode(false) runs on the old cards before resetList destroys and rebuilds
			// them.
			resetList();
		}
	}

	//ファイルのダウンロードを行う必要があるかどうか調べる
	private void checkDownloadNeed()
	{
		bool isAsk = false;
		//新しく獲得したカード情報を取得する
		List<Constains.cardStruct> newList = charCardList.FindAll(x => x.firstScout==true);
		for( int i=0; i<newList.Count; i++ ) {
			// A card asks only when its character has no local voice folder and its card tree
			// entry marks a voice.
			if( !System.IO.Directory.Exists(CommonFunc.pathForDocumentsDirectory("asset/voice/T_"+newList[i].character_id)) ) {
				//さらにカードツリーを参照し、そのvoiceが存在しているかを確認する
				if( GM.GM.cardtreeList.Find(x => x.card_id==newList[i].card_id.ToString()).voice ) {
					//ボイスあり
					//ダウンロードするかのダイアログを出す
					isAsk = true;
				}
			}
		}
		// At most one popup appears, however many cards qualify.
		if( isAsk ) {
			GameObject popupObject = (GameObject)Instantiate(GM.popupPrefab);
			popupObject.GetComponent<CommonPopupCore>().initPopup(CommonPopupCore.popupType.OK,
			                                                      "voicedownload",
			                                                      StringManager.getString("scoutResult_6"),
			                                                      "common_SceneMove",
			                                                      "VoiceDownload");
		}
	}
}
