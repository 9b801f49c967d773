/*
 * Plays the opening cutscene as a linear state machine over IntroState. On entry, each state
 * creates or changes sprites, tints, texts and the countdown timeStep. When the countdown runs
 * out, the state steps to the next enum value. Update moves sprites according to the current
 * state, eases the background's ground speed and steers camera zoom. Draw renders into the
 * caller's small target and composites the title through a second target. Reaching Finish clears
 * the sprites and resets the WorldManager, and Game1 then switches to gameplay. Initialize and
 * LoadContent must run before Update or Draw.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using SpriteSheetRuntime;

namespace GirlfriendVSBoyfriend
{
  public class IntroManager
  {
    /// <summary>
    /// States advance with currentState + 1, and PressButton compares with &gt;=, so the order of
    /// these members is the order of the cutscene.
    /// </summary>
    public enum IntroState
    {
      Black,
      FadeIn,
      Start,
      TableTalking,
      LadyWalking,
      LadyCloseup1,
      PlayerIntro,
      LadyCloseup2,
      GirlCloseup1,
      EnemyIntro,
      GirlCloseup2,
      FullView,
      FinishMove1,
      FinishMove2,
      Explosion,
      Running,
      Finish
    }

    /// <summary>
    /// Each name, via ToString, is used as the animation name in the sprite sheet.
    /// </summary>
    public enum IntroType
    {
      Title,
      TitlePress,
      TableTalking,
      TableStare,
      LadyWalk,
      TableLook,
      GirlAngry,
      GirlJump,
      GirlFall,
      TableScared,
      TableScaredUp,
      BoyBlocking,
      Coffee,
      Table,
      Chair,
      GirlTired,
      GirlRunning,
      BoyDizzy,
      BoyRunning
    }

    // support objects
    Viewer viewer;
    BackgroundManager backgroundManager;
    StatusDisplay statusDisplay;
    TimeManager timeManager;
    WorldManager worldManager;

    // visuals
    SpriteSheet spriteSheet;

    /// <summary>
    /// Set to null once the title has fully faded out, which stops its update and drawing.
    /// </summary>
    IntroItem title	= null;
    Vector2 titleStart;

    Vector2 tableBoyGirlStart;
    Vector2 girlStart;
    Vector2 boyStart;
    Vector2 ladyStart;
    Vector2 coffee1Start;
    Vector2 coffee2Start;
    Vector2 chair1Start;
    Vector2 chair2Start;
    Vector2 tableStart;
    IntroItem tableBoyGirl;
    IntroItem girlAttack;
    IntroItem boyHit;
    IntroItem ladyWalk;
    List<IntroItem> tableItems;

    RenderTarget2D introTarget;

    // intro state
    IntroState currentState = IntroState.Black;
    /// <summary>
    /// Seconds left in the current state. A state entered with 0 is never counted down, so it waits
    /// for its own trigger: the fade in FadeIn, PressButton in Start, or the distance check in
    /// LadyWalking.
    /// </summary>
    float timeStep = 1;
    /// <summary>
    /// Its alpha rises during FadeIn; it tints the scene when the title is composited over it.
    /// </summary>
    public Color displayColor = Color.White;
    float alpha = 0;
    /// <summary>
    /// Multiplies only the next Update call before being reset to 1; PressButton sets it to 5 on
    /// every frame the button is held, so holding plays the intro five times faster.
    /// </summary>
    float speedFactor = 1;

    // construtor
    public IntroManager(Viewer v, BackgroundManager bm, StatusDisplay sd, TimeManager tm)
    {
      viewer = v;
      backgroundManager = bm;
      statusDisplay = sd;
      timeManager = tm;

      // The scene starts fully transparent and is faded in by the FadeIn state.
      displayColor.A = 0;

      // Positions are in small-target pixels; the chairs and coffee cups are placed relative to
      // the boy, the girl and the table.
      titleStart = new Vector2(128, 81);
      tableBoyGirlStart = new Vector2(0, 155);
      ladyStart = new Vector2(286, 162);
      girlStart = new Vector2(145, 155);
      boyStart = new Vector2(100, 155);
      tableStart = new Vector2(120, 155);
      chair1Start = boyStart;
      chair2Start = girlStart + new Vector2(0, -10);
      coffee1Start = tableStart + new Vector2(-20, 0);
      coffee2Start = tableStart + new Vector2(20, 5);

      tableItems = new List<IntroItem>();
    }

    public void Initialize(WorldManager wm)
    {
      worldManager = wm;
    }

    public void LoadContent(Game game )
    {
      introTarget = new RenderTarget2D(game.GraphicsDevice, Game1.MaxViewX, Game1.MaxViewY, false, SurfaceFormat.Color, DepthFormat.None, 0, RenderTargetUsage.PreserveContents);
      spriteSheet = game.Content.Load<SpriteSheet>("IntroSheet");

      title = NewIntroItem(titleStart, IntroType.Title, false);
      title.alpha = 0;
      title.alphaStep = 1;
    }

    public void Update(float dt)
    {
      // While held, a 0.016 s frame becomes 0.08 s for everything below, including timeStep.
      dt *= speedFactor;
      speedFactor = 1;

      // update background movement
      backgroundManager.Update(dt);

      // update title
      if (title != null)
      {
        title.Update(dt);
        // Drops the title only after a fade-out has reached zero, not while it is still fading in.
        if (title.alpha <= 0 && title.alphaStep == -1)
          title = null;
      }

      // update table
      if (tableBoyGirl != null)
      {
        tableBoyGirl.Update(dt);
        // The table scrolls in with the ground.
        tableBoyGirl.MoveX(backgroundManager.GroundSpeed * dt);

        // Past x 160 it is pinned. Between 120 and 160 the ground speed eases toward 0, with
        // amount 10*dt (0.16 at dt 0.016), so the scene glides to a stop.
        if (tableBoyGirl.position.X > 160)
          tableBoyGirl.position.X = 160;

        else if (tableBoyGirl.position.X > 120)
          backgroundManager.GroundSpeed = MathHelper.SmoothStep(backgroundManager.GroundSpeed, 0, 10 * dt);

      }

      // update lady
      if (ladyWalk != null)
      {
        ladyWalk.Update(dt);
        // The lady freezes during PlayerIntro. Otherwise she walks left at 30 pixels per second
        // against the scrolling ground, and is removed once past x -30.
        if (currentState != IntroState.PlayerIntro)
        {
          ladyWalk.MoveX((-30 + backgroundManager.GroundSpeed) * dt);
          if (ladyWalk.position.X < -30)
            ladyWalk = null;
        }
      }

      // update girl info
      if (girlAttack != null)
      {
        girlAttack.Update(dt);
        if (currentState == IntroState.FinishMove1 ||
          currentState == IntroState.FinishMove2)
        {
          girlAttack.MoveX(-8 * dt);
          // The vertical speed depends on how far she is from girlStart, so it changes as she
          // drifts left and her path curves.
          girlAttack.MoveY(-4 * dt * (girlAttack.position.X - girlStart.X + 12));
        }
        else if (currentState == IntroState.Explosion)
        {
          girlAttack.MoveY(5 * dt);
        }
        else if (currentState == IntroState.Running)
        {
          girlAttack.MoveX(dt * backgroundManager.GroundSpeed);

          // 225 here and 80 for the boy match the start positions Game1 gives WorldManager, so the
          // handoff to gameplay lines up.
          if (girlAttack.position.X > 225)
          {
            girlAttack.position.X = 225;
            if (girlAttack.type != IntroType.GirlRunning)
              girlAttack.ChangeType(IntroType.GirlRunning);
          }
        }
      }

      // update boy info
      if (boyHit != null)
      {
        boyHit.Update(dt);
        if (currentState == IntroState.Explosion)
        {
          // The boy is knocked left while spinning; his vertical speed also depends on his
          // horizontal offset from boyStart.
          boyHit.MoveX(-60 * dt);
          boyHit.MoveY(-2 * dt * (boyHit.position.X - boyStart.X + 60));
          boyHit.Rotate(-100 * dt);
        }
        else if (currentState == IntroState.Running)
        {
          boyHit.MoveX(dt * backgroundManager.GroundSpeed);

          if (boyHit.position.X > 80)
          {
            boyHit.position.X = 80;
            if (boyHit.type != IntroType.BoyRunning)
              boyHit.ChangeType(IntroType.BoyRunning);
          }

        }
      }

      // The smashed table pieces fly up and to the left, spinning, through both the Explosion and
      // Running states.
      if (currentState == IntroState.Explosion || currentState == IntroState.Running)
      {
        foreach (IntroItem i in tableItems)
        {
          i.Update(dt);
          i.MoveXY(-60 * dt, -60 * dt);
          i.Rotate(-180 * dt);
        }
      }

      if (currentState == IntroState.FadeIn)
      {
        // At 100 per second the fade takes about 2.55 seconds. Then the state steps to Start,
        // which waits for a button press.
        alpha += 100 * dt;
        if (alpha >= 255)
        {
          alpha = 255;
          ChangeState(currentState + 1);
        }
        displayColor.A = (byte)alpha;
      }
      else if (currentState == IntroState.LadyWalking)
      {
        // The pair stares when the lady is within 50 pixels. The closeup starts when she is within
        // 20.
        if (tableBoyGirl.type == IntroType.TableTalking && ladyWalk.position.X - tableBoyGirl.position.X < 50)
          tableBoyGirl.ChangeType(IntroType.TableStare);

        else if (tableBoyGirl.type == IntroType.TableStare && ladyWalk.position.X - tableBoyGirl.position.X < 20)
          ChangeState(currentState + 1);
      }
      else if (currentState == IntroState.LadyCloseup1 || currentState == IntroState.LadyCloseup2)
      {
        // They turn to look once she has passed 30 pixels beyond the table.
        if (tableBoyGirl.type == IntroType.TableStare && ladyWalk.position.X - tableBoyGirl.position.X < -30)
          tableBoyGirl.ChangeType(IntroType.TableLook);

        // During closeups the camera is steered toward the subject each frame; FullView's
        // viewer.Reset undoes it.
        viewer.ZoomToUpdate(ladyWalk.position + new Vector2(20, 0), 100, 10);
      }
      else if (currentState == IntroState.GirlCloseup1 || currentState == IntroState.GirlCloseup2)
      {
        viewer.ZoomToUpdate(tableBoyGirl.position + new Vector2(20, 0), 100, 10);
      }

      if (currentState != IntroState.Finish && timeStep > 0)
      {
        // The state steps as soon as the time goes below zero, so any overshoot of a frame is not
        // carried into the next state.
        timeStep -= dt;
        if (timeStep < 0)
          ChangeState(currentState + 1);
      }

      viewer.Update(dt);
    }

    /// <summary>
    /// Sets up whatever the new state needs on entry. The timeStep chosen here decides whether the
    /// state advances by time or waits for a trigger.
    /// </summary>
    void ChangeState(IntroState newState)
    {
      currentState = newState;

      switch (currentState)
      {
        case IntroState.FadeIn:
          backgroundManager.GroundSpeed = 20;
          tableBoyGirl = NewIntroItem(tableBoyGirlStart, IntroType.TableTalking, false);

          timeStep = 0;
          break;

        case IntroState.Start:
          title.ChangeType(IntroType.TitlePress);

          timeStep = 0;
          break;

        case IntroState.TableTalking:
          ladyWalk = NewIntroItem(ladyStart, IntroType.LadyWalk, false);

          // The game timer starts as soon as the player leaves the title.
          timeManager.isRunning = true;
          HideTitle();
          timeStep = 1;
          break;

        case IntroState.LadyWalking:
          timeStep = 0;
          break;

        case IntroState.LadyCloseup1:
          timeStep = 2.3f;
          break;

        case IntroState.PlayerIntro:
          // Tan tints the frozen scene behind the big caption, and LadyCloseup2 restores white.
          ladyWalk.currentColor = Color.Tan;
          backgroundManager.displayColor = Color.Tan;

          statusDisplay.BigTextNew("enemy", "THE PLAYER", 2f, 380, Color.PaleGreen);


          tableBoyGirl.Pause();
          ladyWalk.Pause();

          timeStep = 3;

          break;

        case IntroState.LadyCloseup2:
          statusDisplay.Clear();

          ladyWalk.currentColor = Color.White;
          backgroundManager.displayColor = Color.White;

          tableBoyGirl.Resume();
          ladyWalk.Resume();

          timeStep = 0.7f;
          break;

        case IntroState.GirlCloseup1:
          tableBoyGirl.ChangeType(IntroType.GirlAngry);
          timeStep = 0.9f;
          break;

        case IntroState.EnemyIntro:
          tableBoyGirl.Pause();

          backgroundManager.displayColor = Color.Tan;
          statusDisplay.BigTextNew("enemy", "THE ENEMY", 2f, 380, Color.OrangeRed);

          timeStep = 3;
          break;

        case IntroState.GirlCloseup2:

          statusDisplay.Clear();

          tableBoyGirl.Resume();

          tableBoyGirl.ChangeType(IntroType.GirlAngry);

          backgroundManager.displayColor = Color.White;

          timeStep = 0.9f;
          break;

        case IntroState.FullView:
          viewer.Reset();

          timeStep = 1.8f;
          break;
        
        case IntroState.FinishMove1:
          tableBoyGirl.ChangeType(IntroType.TableScared);
          
          girlAttack = NewIntroItem(girlStart, IntroType.GirlJump, false);
          
          timeStep = 1.5f;
          break;

        case IntroState.FinishMove2:
          tableBoyGirl.ChangeType(IntroType.TableScaredUp);
          girlAttack.ChangeType(IntroType.GirlFall);
          timeStep = 1.5f;
          break;

        case IntroState.Explosion:

          tableBoyGirl = null;

          // Built directly rather than through NewIntroItem, so boyStart is not floored or shifted
          // by GroundOffset.
          boyHit = new IntroItem(boyStart, IntroType.BoyBlocking, spriteSheet, false);

          // Three explosions at the girl's position spread up-right, up-left and slightly
          // up-right.
          backgroundManager.AddEffect(girlAttack.position, new Vector2(1, -1)*15, BackgroundManager.EffectType.Explosion, 1f);
          backgroundManager.AddEffect(girlAttack.position, new Vector2(-0.5f, -1) * 15, BackgroundManager.EffectType.Explosion, 1f);
          backgroundManager.AddEffect(girlAttack.position, new Vector2(0.5f, -1) * 15, BackgroundManager.EffectType.Explosion, 1f);

          tableItems.Add(NewIntroItem(tableStart, IntroType.Table, false));
          tableItems.Add(NewIntroItem(chair1Start, IntroType.Chair, false));
          tableItems.Add(NewIntroItem(chair2Start, IntroType.Chair, true));
          tableItems.Add(NewIntroItem(coffee1Start, IntroType.Coffee, true));
          tableItems.Add(NewIntroItem(coffee2Start, IntroType.Coffee, false));

          statusDisplay.TextNew("table", "TABLE SMASH\n-50 HP!", 2f, viewer.WorldToView(boyHit.position - new Vector2(0, 20)), Color.OrangeRed, false, TextDisplayObject.TextType.FlashingAndFloating);
          statusDisplay.HealthUpdate(100, false, Color.Pink);
          
          timeStep = 2;
          break;

        case IntroState.Running:

          // The ground runs at 1.5 times its reset speed while the pair catches up to the gameplay
          // positions.
          backgroundManager.ResetGroundSpeed();
          backgroundManager.GroundSpeed *= 1.5f;

          girlAttack.ChangeType(IntroType.GirlTired);
          // y 162 is the height Game1 gives both characters for gameplay.
          girlAttack.SetY(162);
          boyHit.Reset(new Vector2(boyHit.position.X, 162));
          boyHit.ChangeType(IntroType.BoyDizzy);

          statusDisplay.TextNew("table", "+" + Game1.ScoreStart + "\n GRLY PTS", 2f, viewer.WorldToView(girlAttack.position - new Vector2(0, 20)), Color.OrangeRed, false, TextDisplayObject.TextType.FlashingAndFloating);
          statusDisplay.ScoreUpdate(Game1.ScoreStart);

          timeStep = 2.5f;
          break;

        // Finish has no countdown. Once it is reached, isFinished turns true and Game1 stops
        // calling Update and Draw here.
        case IntroState.Finish:

          tableBoyGirl = null;
          ladyWalk = null;
          girlAttack = null;
          boyHit = null;
          backgroundManager.ResetGroundSpeed();
          viewer.Reset();
          tableItems.Clear();

          worldManager.Reset();

          break;
      }

    }

    void HideTitle()
    {
      title.ChangeType(IntroType.Title);
      title.alphaStep = -1;
    }

    IntroItem NewIntroItem(Vector2 pos, IntroType t, bool flipHorizontal)
    {
      // Snaps x to a whole pixel and adds the ground's scroll offset; for example, 120.6 with an
      // offset of 4 becomes 124.
      pos.X = (float)Math.Floor(pos.X) + backgroundManager.GroundOffset;
      return new IntroItem(pos, t, spriteSheet, flipHorizontal);
    }

    public void PressButton()
    {
      // From Start a press advances once. From LadyWalking onward it only speeds playback; in the
      // states before Start it does nothing.
      if (currentState == IntroState.Start)
      {
        ChangeState(currentState + 1);
      }
      else if (currentState >= IntroState.LadyWalking)
      {
        speedFactor = 5;

      }
    }

    public bool isFinished
    {
      get
      {
        return (currentState == IntroState.Finish);
      }
    }

    /// <summary>
    /// Draws into the target that Game1 has already bound and begun a batch on.
    /// </summary>
    public void Draw(SpriteBatch spriteBatch, GraphicsDeviceManager graphics, RenderTarget2D target)
    {
      // draw items
      if (tableBoyGirl != null)
        tableBoyGirl.Draw(spriteBatch);
      if (ladyWalk != null)
        ladyWalk.Draw(spriteBatch);
      if (girlAttack != null)
        girlAttack.Draw(spriteBatch);
      if (boyHit != null)
        boyHit.Draw(spriteBatch);
      foreach (IntroItem i in tableItems)
        i.Draw(spriteBatch);

      backgroundManager.DrawEffects(spriteBatch);

      // Ends the caller's batch, then draws the scene, tinted by the fading displayColor, plus the
      // title into introTarget. It copies that back into the cleared target and leaves a batch
      // open for Game1 to end.
      if (title != null && title.alpha > 0)
      {
        // end and restart so the title looks right
        spriteBatch.End();

        graphics.GraphicsDevice.SetRenderTarget(introTarget);
        graphics.GraphicsDevice.Clear(Color.Black);
        spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied, SamplerState.PointClamp, null, null);

        spriteBatch.Draw(target, new Vector2(), null, displayColor);
        title.Draw(spriteBatch);

        spriteBatch.End();
        graphics.GraphicsDevice.SetRenderTarget(target);
        graphics.GraphicsDevice.Clear(Color.Black);
        spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied, SamplerState.PointClamp, null, null);

        spriteBatch.Draw(introTarget, new Vector2(), null, Color.White);
      }
    }



    /// <summary>
    /// Returns to the black opening state with a fresh, invisible title, and resets the timer,
    /// status display and background.
    /// </summary>
    public void Reset()
    {
      currentState = IntroState.Black;
      title = NewIntroItem(titleStart, IntroType.Title, false);
      title.alpha = 0;
      title.alphaStep = 1;
      displayColor.A = 0;

      alpha = 0;

      tableBoyGirl = null;
      ladyWalk = null;
      boyHit = null;
      girlAttack = null;

      tableItems.Clear();

      timeStep = 1;

      timeManager.Reset();
      statusDisplay.Reset();
      backgroundManager.Reset();
    }


  }
}
