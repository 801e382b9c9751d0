/*
 * Draws a mosquito: a body that swells with bloat, two wings, and a needle along needleDir. All
 * sprites sit where the body chunk is, between its last and current position by the frame's time,
 * and the body takes the colour of the mosquito's kind, the one its sandbox icon has.
 */
using RWCustom;
using UnityEngine;
namespace Mosquitoes;

public class MosquitoGraphics : GraphicsModule
{
    public Mosquito mosquito;

    public MosquitoGraphics(Mosquito mosquito) : base(mosquito, false)
    {
        this.mosquito = mosquito;
    }

    public override void InitiateSprites(RoomCamera.SpriteLeaser sLeaser, RoomCamera rCam)
    {
        // 0 body, 1 and 2 wings, 3 needle.
        sLeaser.sprites = new FSprite[4];
        sLeaser.sprites[0] = new FSprite("Circle20");
        sLeaser.sprites[1] = new FSprite("Circle20");
        sLeaser.sprites[2] = new FSprite("Circle20");
        sLeaser.sprites[3] = new FSprite("pixel");
        // Thin wings, 3 by 10 units.
        for (int i = 1; i <= 2; i++)
        {
            sLeaser.sprites[i].scaleX = 0.15f;
            sLeaser.sprites[i].scaleY = 0.5f;
        }
        // A needle 8 units long.
        sLeaser.sprites[3].scaleY = 8f;
        AddToContainer(sLeaser, rCam, null);
    }

    public override void DrawSprites(RoomCamera.SpriteLeaser sLeaser, RoomCamera rCam, float timeStacker, Vector2 camPos)
    {
        Vector2 pos = Vector2.Lerp(mosquito.firstChunk.lastPos, mosquito.firstChunk.pos, timeStacker) - camPos;
        Vector2 needle = Vector2.Lerp(mosquito.lastNeedleDir, mosquito.needleDir, timeStacker).normalized;
        float angle = Custom.VecToDeg(needle);
        foreach (FSprite sprite in sLeaser.sprites)
        {
            sprite.x = pos.x;
            sprite.y = pos.y;
        }
        // The 20-unit circle drawn 8 units wide when empty and 16 when full, times the size.
        sLeaser.sprites[0].scale = (0.4f + 0.4f * mosquito.bloat) * mosquito.sizeFac;
        sLeaser.sprites[0].rotation = angle;
        // The wings spread 60 degrees to each side of the needle's line.
        sLeaser.sprites[1].rotation = angle - 60f;
        sLeaser.sprites[2].rotation = angle + 60f;
        // The needle's middle lies 8 units out from the body's centre.
        sLeaser.sprites[3].x = pos.x + needle.x * 8f;
        sLeaser.sprites[3].y = pos.y + needle.y * 8f;
        sLeaser.sprites[3].rotation = angle;
    }

    public override void ApplyPalette(RoomCamera.SpriteLeaser sLeaser, RoomCamera rCam, RoomPalette palette)
    {
        sLeaser.sprites[0].color = CreatureSymbol.ColorOfCreature(new IconSymbol.IconSymbolData(mosquito.Template.type, AbstractPhysicalObject.AbstractObjectType.Creature, 0));
        // Half-transparent white wings.
        sLeaser.sprites[1].color = new Color(1f, 1f, 1f, 0.5f);
        sLeaser.sprites[2].color = new Color(1f, 1f, 1f, 0.5f);
        sLeaser.sprites[3].color = palette.blackColor;
    }
}
