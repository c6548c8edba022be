/*
 * Small card face. It chooses the small-image bundle suffix, with "s" for special cards, before
 * CommonCard loads the image; album cards always use the plain small image.
 */
using UnityEngine;
using static CommonFunc;

public class CommonCardSmall : CommonCard
{
	public override void initCard(Constains.cardStruct cardData){

        if (cardData.is_special)
            cardAssetNameAddon = "s_card_small.unity3d";
        else
            cardAssetNameAddon = "_card_small.unity3d";


		base.initCard(cardData);
	}

    public override void initAlbumCard(Constains.cardtreeStruct cardData)
    {
        cardAssetNameAddon = "_card_small.unity3d";
        base.initAlbumCard(cardData);
    }
}
