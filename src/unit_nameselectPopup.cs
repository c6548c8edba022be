/*
 * Unit-name popup for the JP flow. OnGUI draws a text field bound to popupInputText, and Update
 * switches the accept button between the random-name action and the entered-name action depending
 * on whether that field is empty. initCheckPopup must run first, because both methods act only
 * after it sets loaded and stores the unit list. MakeRandomNameUnit keeps picking names until it
 * finds one not used by any unit, then asks unit_core to create the unit.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class unit_nameselectPopup : CommonPopupCore {
	unit_core unit;
	Dictionary<int, Constains.unitStruct> unitList;
	bool loaded;
	public Sprite[] buttonSprites;
	string[] unitNames_JP = {"パーフェクト★ガールズ","情熱乙女","リズムプリズム","ファンタジー娘！","2.5ジゲン","7COLORS","RARE IDOLS","異世界プロジェクト","アナザーワールド", "ファンタジー・キス","アイドル記念日","なないろスター★", "ほわほわアルバム","セイカクフイッチ","アオ二サイ★","キキカイカイ","七☆フシギ","未確認★偶像崇拝","ぱられるがーるず","イジゲンあいどる","どっぺるげんがー","エンジェルボイス","にじいろメモリー","ミラクル†オラクル","ゆめいろドロップ","★★★フラワー","イロドリぱれっと","イジゲンショウジョ"};
	string[] unitNames_KR = {"퍼펙트☆걸즈","정열소녀","프리즘리듬","판타지 소녀","2.5차원","일곱빛깔","미라클 오라클","이세계 프로젝트","어나더 월드", "판타지 키스","꿈빛 방울","무지개빛☆스타", "7☆신비","성격 불일치","퍼펙트☆걸즈","정열소녀","프리즘리듬","판타지 소녀","2.5차원","일곱빛깔","미라클 오라클","이세계 프로젝트","어나더 월드", "판타지 키스","꿈빛 방울","무지개빛☆스타", "7☆신비","성격 불일치"};
	protected override void Awake () {
		base.Awake ();
	unit = GameObject.Find("Unit_core").GetComponent<unit_core>();
	
	}
	
	protected override void OnGUI () {
		if(loaded)
		{
			if(popupInputText == null ) {
				popupInputText = "";
			}

			popupStyle.fontSize = CommonFunc.calcFontSize(24);
			// On every draw, tabs and line breaks are removed and the text is trimmed. The field
			// accepts at most 11 characters.
			popupInputText = GUI.TextField (popupInputTextRect, CommonFunc.convertStringHtoF(popupInputText).Replace("\t","").Replace("\r","").Replace("\n","").Trim(), 11, popupStyle);
		}
	}
	protected override void Update () {
		if(loaded)
		{
			if (popupInputText == "")
			{
				buttonAccept.GetComponent<SpriteRenderer> ().sprite = buttonSprites [0];
				buttonAccept.GetComponent<CommonPopupButton> ().menuFunc = "randomunitname";
			}
			else
			{
				buttonAccept.GetComponent<SpriteRenderer> ().sprite = buttonSprites [1];
				buttonAccept.GetComponent<CommonPopupButton> ().menuFunc = "inputunitname";
			}
		}
	}
	
	public void initCheckPopup(Dictionary<int, Constains.unitStruct> unitList, string unit_pos){
		this.unitList = unitList;
		objectInputField.enabled = true;
		objectTextContents.GetComponent<TextMesh>().text = StringManager.getString("unit_4");
		popupInputTextRect = CommonFunc.calcScreenRect(453, 295, 440, 64);
		buttonAccept.GetComponent<CommonPopupButton>().menuFunc = "randomunitname";
		buttonAccept.GetComponent<CommonPopupButton>().menuFuncValue = unit_pos;
		loaded = true;
	}
	bool checkDuplicateName(string name){
		bool dup = false;
		// Only units under keys 1..3 are checked for the same name.
		for(int i = 0; i < 3; i++){
			if(unitList.ContainsKey(i+1)){
				Constains.unitStruct unitST = unitList[i+1];
				if(unitST.name == name){
					dup = true;
				}
			}
		}	
		return dup;
	}
	
	public IEnumerator MakeRandomNameUnit(string unit_pos){
		string unitname = "";
		// Picks a random name on each try and waits a frame before trying again when the name is
		// taken. In tutorial mode the name is always the one at index 3. Regions other than JP and
		// KR leave the name empty.
		while(true){
			if(GM.region == Constains.regionCode.JP){				
				int unitNameNUM = Random.Range(0,unitNames_JP.Length);
				unitname = unitNames_JP[unitNameNUM];
				if(GM.tutorial){
					unitname = unitNames_JP[3];
				}
			}
			else if(GM.region == Constains.regionCode.KR){
				int unitNameNUM = Random.Range(0,unitNames_KR.Length);
				unitname = unitNames_KR[unitNameNUM];
				if(GM.tutorial){
					unitname = unitNames_KR[3];
				}
			}
			if(!checkDuplicateName(unitname)){
				break;
			}else{
				yield return new WaitForEndOfFrame();
			}
		}
		popupInputText = unitname;
		
		yield return StartCoroutine(unit.makeUnitNameInput(unit_pos, unitname));
	}
}
