/*
 * Applies the customization stored in GameController to the player car's sprites once at start. It
 * sets the body, rim, brake, disc and decal colors, and picks the rim and sticker sprites by index
 * from RimsManager and StickerManager.
 */
using UnityEngine;

public class PlayerCarData : MonoBehaviour {
    public SpriteRenderer BodySR;
    public SpriteRenderer RimFrontSR;
    public SpriteRenderer RimRearSR;
    public SpriteRenderer BreakFrontSR;
    public SpriteRenderer BreakRearSR;
    public SpriteRenderer DiscFrontSR;
    public SpriteRenderer DiscRearSR;
    public SpriteRenderer DecalSR;
    public GameController gc;
    
    // Use this for initialization
    void Start () {
        gc = GameController.instance;
        AssaignColors();
	}

    public void AssaignColors()
    {
        BodySR.color = gc.carBodyColor;

        RimFrontSR.sprite = RimsManager.instance.rimsSprites[gc.playerRimsIndex];
        RimRearSR.sprite = RimsManager.instance.rimsSprites[gc.playerRimsIndex];

        RimFrontSR.color = gc.carRimsColor;
        RimRearSR.color = gc.carRimsColor;

        BreakFrontSR.color = gc.carBreakColor;
        BreakRearSR.color = gc.carBreakColor;

        DiscFrontSR.color = gc.carDiscColor;
        DiscRearSR.color = gc.carDiscColor;

        DecalSR.color = gc.carStickerColor;
        // A sticker index of 14 leaves the decal's enabled state and sprite as they are; any other
        // index turns the decal on and picks that sprite.
        if (gc.playerStickerIndex != 14)
        {
            DecalSR.enabled = true;
            DecalSR.sprite = StickerManager.instance.stickerSprites[gc.playerStickerIndex];
        }
        
    }
}
