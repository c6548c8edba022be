/*
 * Sets up one attendance stamp: its box sprite, reward icon, quantity and position. InitAttend
 * shows a plain stamp, and InitItem shows a rewarded one whose box sprite depends on whether the
 * day is reached. With today true, either method starts the stamp at double size, fades it in,
 * shrinks it back with iTween and waits a second, so the caller's yield lasts the whole animation.
 * setAlpha applies one alpha to the root, each direct child and the quantity display.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class rollbook_object : MonoBehaviour
{

    private GameManager GM;

    public SpriteRenderer IconImg;

    public Sprite[] boxSprites;
    public Sprite goldSprite;
    public Sprite acSprite;
    public Common_reward_number quantity;




	
	void Awake ()
    {
        GM = GameObject.FindGameObjectWithTag("GAMEMASTER").GetComponent<GameManager>();
    }

    public IEnumerator InitAttend(Vector3 position, int index, bool today)
    {
        GetComponent<SpriteRenderer>().sprite = boxSprites[0];
        transform.position = position + new Vector3(0, 0, -1);

        quantity.gameObject.SetActive(false);

        if(today == true)
        {
            // Today's stamp moves a further 40 units in local z and starts at double scale before
            // fading in.
            transform.localPosition += new Vector3(0, 0, -40);
            transform.localScale = new Vector3(2, 2, 2);

            float alpha = 0;

            // Each step raises alpha by twice Time.deltaTime and then waits for the next fixed
            // update, until alpha reaches 1.
            while(alpha < 1.0f)
            {
                alpha += Time.deltaTime * 2.0f;
                setAlpha(alpha);
                yield return new WaitForFixedUpdate();
            }
            
            iTween.ScaleTo(gameObject, new Vector3(1, 1, 1), 1.0f);

            yield return new WaitForSeconds(1.0f);
        }

        // Alpha is set to exactly 1 at the end because the loop can overshoot, and non-today
        // stamps get full opacity here directly.
        setAlpha(1.0f);
    }

    public IEnumerator InitItem(Vector3 position, Constains.AttendenceInformationStruct attend ,bool today)
    {
        // reward_type picks the icon. GD and AC use fixed sprites with reward as the amount. IT
        // looks up the shop item whose id is reward and shows its item quantity. CA loads the icon
        // named reward plus _icon and hides the number.
        switch(attend.reward_type)
        {
            case "GD":
                IconImg.sprite = goldSprite;
                quantity.setNumberSprite(attend.reward, false);
                break;
            case "AC":
                IconImg.sprite = acSprite;
                quantity.setNumberSprite(attend.reward, false);
                break;
				case "IT":
                    AssetBundle ImageAsset = AssetBundleManager.getAssetBundle("shopitem.unity3d");
                Constains.itemStruct item = GM.GM.itemShopList.Find(x => x.shop_item_id == attend.reward);
                    IconImg.sprite = GM.getAssetBundleSprite(ImageAsset, "ui_shop_icon_item_" + item.item_id);
                    quantity.setNumberSprite(item.quantity, true);
                    break;
				case "CA":
					AssetBundle cardIconAsset = GM.getAssetBundle("charicon.unity3d");
					IconImg.sprite = GM.getAssetBundleSprite(cardIconAsset, attend.reward + "_icon");
					quantity.setVisible(false);

                break;
        }

        IconImg.enabled = true;

        // A day counts as reached if it was gifted or its count is at most the current attendance
        // count. Reached days get box sprite 3, and later days get sprite 2 with a
        // half-transparent icon and no fade.
        if (attend.gift == true || attend.count <= GM.GM.AttendanceInfo.count)
        {
            GetComponent<SpriteRenderer>().sprite = boxSprites[3];

            transform.position = position + new Vector3(0,0,-1);

            if (today == true)
            {
                transform.localPosition += new Vector3(0, 0, -40);
                transform.localScale = new Vector3(2, 2, 2);

                float alpha = 0;

                while(alpha < 1.0f)
                {
                    alpha += Time.deltaTime * 2.0f;
                    setAlpha(alpha);
                    yield return new WaitForFixedUpdate();
                }
                iTween.ScaleTo(gameObject, new Vector3(1, 1, 1), 1.0f);

                yield return new WaitForSeconds(1.0f);
            }

            setAlpha(1.0f);
            
        }
        else
        {
            GetComponent<SpriteRenderer>().sprite = boxSprites[2];

            IconImg.GetComponent<SpriteRenderer>().color = new Color(1, 1, 1, 0.5f);
            transform.position = position + new Vector3(0, 0, -1);

        }


    }

    public void setAlpha(float alpha)
    {
        GetComponent<SpriteRenderer>().color = new Color(1.0f,1.0f,1.0f,alpha);

        // Only direct children are visited, and each one must have a SpriteRenderer.
        foreach(Transform obj in transform)
        {
            obj.gameObject.GetComponent<SpriteRenderer>().color = new Color(1.0f, 1.0f, 1.0f, alpha);
        }

        quantity.setAlpha(alpha);
    }
}
