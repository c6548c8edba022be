/*
 * One tappable music track in the selection grid, built on CommonButton. initMusicObject loads the
 * track's card sprite from the music album bundle and shows a best-rank badge unless the best rank
 * is F. It stores the music_id in menuFuncValue, which a tap sends to the grid for selection. A
 * long press opens the track's record popup.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class quest_normal_music_object : CommonButton {
	
	private quest_normal_music_core music;
	private quest_normal_core quest;
	
	public SpriteRenderer musicImage;
	public SpriteRenderer selectedSprite;
	public SpriteRenderer rankObject;
	public List<Sprite> rankSprites;
	
	private bool selected;
	Constains.questMusicStruct musicStruct;
	
	protected override void Awake () {
		base.Awake();
		quest = GameObject.Find("Quest").GetComponent<quest_normal_core>();
		music = quest.musicSelect;
		// Both sprites stay hidden until initMusicObject has loaded the card art.
		selectedSprite.enabled = false;
		musicImage.enabled = false;
	}
	
	public IEnumerator initMusicObject(Constains.questMusicStruct item){
		yield return null;
		musicStruct = item;
		AssetBundle ImageAsset = AssetBundleManager.getAssetBundle("musicalbum.unity3d", 1);
		musicImage.sprite = GM.getAssetBundleSprite(ImageAsset, "music_itemcard_" + item.music_id);
		musicImage.enabled = true;
		if(musicStruct.record.best_rank.ToUpper() != "F"){
			// The badge sprite is found by name suffix, so best rank "a" looks for the sprite
			// ending in "_A". If no sprite matches, the sprite is set to null.
			rankObject.sprite = rankSprites.Find(x => x.name == "ui_stageselect_box_music_rank_"+musicStruct.record.best_rank.ToUpper());
			rankObject.enabled = true;
		}
		menuFuncValue = item.music_id.ToString();
	}
	
	public override IEnumerator buttonFunc(){
		yield return null;
		music.selectMusicItem(menuFuncValue);
	}
	
	public override IEnumerator buttonLongFunc(){
		yield return null;
		music.openMusicRecordPopup(musicStruct);
	}
	
	public void setSelected(bool onoff){
		if(onoff){
			selectedSprite.enabled = true;
			selected = true;
		} else {
			selectedSprite.enabled = false;
			selected = false;
		}
	}
}
