/*
 * Paints the menu car's sprite renderers from the player's current choices held in GameController:
 * colours for the body and the front and back rims, brakes and discs, the sticker colour, and the
 * rims and sticker sprites. OnEnable caches both singletons, so AssaignColors and ChangeRims work
 * only after the object has been enabled.
 */
using UnityEngine;

public class MenuCar : MonoBehaviour {

	public SpriteRenderer body;
	public SpriteRenderer rimsF;
	public SpriteRenderer rimsB;
	public SpriteRenderer breakF;
	public SpriteRenderer breakB;
	public SpriteRenderer discF;
	public SpriteRenderer discB;
	public SpriteRenderer stickerR;
	private GameController gc;
	private RimsManager rm;

	
	void OnEnable () {
		gc = GameController.instance;
		rm = RimsManager.instance;
	}



	public void AssaignColors()
	{
		ChangeRims(gc.playerRimsIndex);
		body.color = gc.carBodyColor;
		rimsF.color = gc.carRimsColor;
		rimsB.color = gc.carRimsColor;
		breakF.color = gc.carBreakColor;
		breakB.color = gc.carBreakColor;
		discF.color = gc.carDiscColor;
		discB.color = gc.carDiscColor;
		stickerR.color = gc.carStickerColor;
		// Sticker index 14 means no sticker; the renderer is enabled only for other indices.
		if(gc.playerStickerIndex != 14)
		{
			stickerR.enabled = true;
			stickerR.sprite = StickerManager.instance.stickerSprites[gc.playerStickerIndex];
		}
		else
		{
			stickerR.enabled = false;
		}
	}

	/// <summary>
	/// Front and back rims always get the same sprite, and the index must be a valid slot in
	/// RimsManager's rimsSprites array.
	/// </summary>
	public void ChangeRims(int index)
	{


		rimsF.sprite = rm.rimsSprites[index];
		rimsB.sprite = rm.rimsSprites[index];



	}

}
