/*
 * Large card face that adds segmented gauges for talent, passion and visual on top of CommonCard.
 * Each stat is scaled so that statMax equals ten segments. The gauges are filled right after the
 * base init starts the image load.
 */
using UnityEngine;
using static CommonFunc;

public class CommonCardBig : CommonCard {

    // 적용된 스탯 수치에 따른 이미지
    public SpriteRenderer[] TGaugeObject;
    public SpriteRenderer[] PGaugeObject;
    public SpriteRenderer[] VGaugeObject;
    
    /// <summary>
    /// Stat value that fills ten segments, so each segment is worth 5000 points.
    /// </summary>
    protected float statMax = 50000;
	
	public override void initCard(Constains.cardStruct cardData){
        // Set before base.initCard because the base starts the image load using this suffix.
        cardAssetNameAddon = "_card_big.unity3d";
		base.initCard(cardData);

		// Talent 12500 gives 12500 / 50000 * 10 = 2.5 segments; passion 50000 gives 10.
		float tempTGauge = (cardData.talent / statMax) * 10;
		float tempPGauge = (cardData.passion / statMax) * 10;
		float tempVGauge = (cardData.visual / statMax) * 10;
        CommonFunc.Debug.LOG(tempTGauge + " / " + tempPGauge + " / " + tempVGauge);

		for(int i=0; i<TGaugeObject.Length; i++){
			// Segments below the floor are shown at full alpha, the floor segment gets the fraction as
			// alpha, later ones are hidden; 2.5 gives segments 0 and 1 full, segment 2 at half
			// alpha, the rest clear.
			if(i < Mathf.FloorToInt(tempTGauge)){
				TGaugeObject[i].color = new Color(1.0f, 1.0f, 1.0f, 1.0f);
			}
			else if(i == Mathf.FloorToInt(tempTGauge)){
				TGaugeObject[i].color = new Color(1.0f, 1.0f, 1.0f, tempTGauge - Mathf.Floor(tempTGauge));
			}
			else if(i > Mathf.FloorToInt(tempTGauge)){
                TGaugeObject[i].color = new Color(1.0f, 1.0f, 1.0f, 0.0f);			
			}
		}
		// Passion and visual use the same full, partial and clear rule as talent.
		for(int i=0; i<PGaugeObject.Length; i++){
			if(i < Mathf.FloorToInt(tempPGauge)){
				PGaugeObject[i].color = new Color(1.0f, 1.0f, 1.0f, 1.0f);
			}
			else if(i == Mathf.FloorToInt(tempPGauge)){
				PGaugeObject[i].color = new Color(1.0f, 1.0f, 1.0f, tempPGauge - Mathf.Floor(tempPGauge));
			}
			else if(i > Mathf.FloorToInt(tempPGauge)){
                PGaugeObject[i].color = new Color(1.0f, 1.0f, 1.0f, 0.0f);			
			}
		}
		for(int i=0; i<VGaugeObject.Length; i++){
			if(i < Mathf.FloorToInt(tempVGauge)){
				VGaugeObject[i].color = new Color(1.0f, 1.0f, 1.0f, 1.0f);
			}
			else if(i == Mathf.FloorToInt(tempVGauge)){
				VGaugeObject[i].color = new Color(1.0f, 1.0f, 1.0f, tempVGauge - Mathf.Floor(tempVGauge));			
			}
			else if(i > Mathf.FloorToInt(tempVGauge)){
                VGaugeObject[i].color = new Color(1.0f, 1.0f, 1.0f, 0.0f);			
			}
		}
	}
}
