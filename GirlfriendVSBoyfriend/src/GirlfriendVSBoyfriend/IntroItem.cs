/*
 * A cutscene sprite that fades its alpha toward 255 when alphaStep is 1, or toward 0 when it is
 * -1, at 200 per second. It can be frozen, recolored, or switched to the animation named after an
 * IntroType.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SpriteSheetRuntime;

namespace GirlfriendVSBoyfriend
{
  class IntroItem : AnimatedSpriteDrawable
  {
    public IntroManager.IntroType type;
    public float alpha;
    public int alphaStep = 1;
    bool isRunning = true;

    public IntroItem( Vector2 pos, IntroManager.IntroType t, SpriteSheet sheet, bool flipHorizontal ) : base (pos)
    {
      type = t;
      spriteSheet = sheet;
      SetAnimation(t.ToString());
      if (flipHorizontal)
        spriteEffects = SpriteEffects.FlipHorizontally;
      alpha = currentColor.A;
    }

    public override void Update(float dt)
    {
      if (isRunning)
      {
        // Fading only happens while the alpha has not reached its end. At dt 0.1 it moves 20, so a
        // full fade takes about 1.3 seconds. Both ends are clamped, so the byte cast never wraps.
        if ((alpha < 255 && alphaStep == 1) || (alpha > 0 && alphaStep == -1))
        {
          alpha += 200 * dt * alphaStep;
          if (alphaStep == 1 && alpha >= 255)
          {
            currentColor.A = 255;
            alpha = 255;
          }
          else if (alphaStep == -1 && alpha <= 0)
          {
            currentColor.A = 0;
            alpha = 0;
          }
          else currentColor.A = (byte)alpha;
        }

        // Pausing also skips base.Update, so the animation freezes along with the fade.
        base.Update(dt);
      }
    }

    public void Pause()
    {
      isRunning = false;
    }

    public void Resume()
    {
      isRunning = true;
    }

    public void ChangeType(IntroManager.IntroType t)
    {
      type = t;
      SetAnimation(t.ToString());
    }

    public void ChangeColor(Color c)
    {
      currentColor = c;
    }

  }
}
