/*
 * Sets up an 800x600 window and wires the game's managers together. Each frame, input goes to the
 * intro sequence until it reports finished, and to the world after that. Drawing first renders the
 * scene into a 256x192 off-screen target. It then stretches the viewer's current rectangle of that
 * target into an inset area of the back buffer, tinted by the world's display color. The order
 * matters: managers are built in the constructor, cross-linked in Initialize, and given content in
 * LoadContent.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace GirlfriendVSBoyfriend
{
  public class Game1 : Microsoft.Xna.Framework.Game
  {
    public const float SlideSpeedPerSecond = 40;
    public const int MaxViewX = 256;
    public const int MaxViewY = 192;

    public const int ScreenWidth = 800;
    public const int ScreenHeight = 600;

    public const int ZoomStartDistance = 120;
    public const int GirlFinishDistance = 45;

    public const int TotalTime = 287000;

    /// <summary>
    /// Points the intro awards at its running stage; IntroManager shows this value as text and
    /// passes it to the score display.
    /// </summary>
    public const int ScoreStart = 50000;

    GraphicsDeviceManager graphics;
    SpriteBatch spriteBatch;

    Rectangle TitleSafe;

    Viewer viewer;

    RenderTarget2D smallTarget;

    IntroManager introManager;
    WorldManager	 	worldManager;
    ItemGenerator		itemGenerator;
    BackgroundManager	backgroundManager;
    StatusDisplay statusDisplay;
    TimeManager timeManager;
    PresentHandler presentHandler;

    /// <summary>
    /// Tracks whether the action input was down last frame, so ButtonHold fires once per press and
    /// ButtonRelease once per release.
    /// </summary>
    bool isButtonHeld = false;
    /// <summary>
    /// Keeps a held F key from toggling full screen on every frame.
    /// </summary>
    bool isFullScreenKeyHeld = false;

    public Game1()
    {
      graphics = new GraphicsDeviceManager(this);
      graphics.PreferredBackBufferWidth = ScreenWidth;
      graphics.PreferredBackBufferHeight = ScreenHeight;
      graphics.IsFullScreen = false;

      Content.RootDirectory = "Content";

      backgroundManager = new BackgroundManager();
      viewer = new Viewer(MaxViewX, MaxViewY, ZoomStartDistance, 80);
      statusDisplay = new StatusDisplay(this);
      timeManager = new TimeManager(this, statusDisplay);
      introManager = new IntroManager(viewer, backgroundManager, statusDisplay, timeManager);
      presentHandler = new PresentHandler(backgroundManager);
      worldManager = new WorldManager(
        new Vector2(225, 162),
        new Vector2(80, 162),
        introManager,
        viewer,
        backgroundManager,
        statusDisplay,
        presentHandler
      );
      itemGenerator = new ItemGenerator(worldManager, backgroundManager);
      // As components, the time manager and status display are updated and drawn by base.Update
      // and base.Draw, after this class's own work each frame.
      Components.Add(timeManager);
      Components.Add(statusDisplay);
      Components.Add(new FrameRateCounter(this));
    }

    protected override void Initialize()
    {
      // The links are made here because worldManager is built after introManager and timeManager,
      // and worldManager in turn needs timeManager and itemGenerator.
      introManager.Initialize(worldManager);
      timeManager.Initialize(worldManager, itemGenerator, backgroundManager);
      worldManager.Initialize(timeManager, itemGenerator);

      base.Initialize();
    }

    protected override void LoadContent()
    {
      spriteBatch = new SpriteBatch(GraphicsDevice);
      // PreserveContents keeps what the background drew when this target is bound again later in
      // Draw, and when IntroManager switches targets.
      smallTarget = new RenderTarget2D(GraphicsDevice, MaxViewX, MaxViewY, false, SurfaceFormat.Color, DepthFormat.None, 0, RenderTargetUsage.PreserveContents);

      TitleSafe = GetTitleSafeArea(0.8f);

      introManager.LoadContent(this);
      itemGenerator.LoadContent(this);
      worldManager.LoadContent(this);
      backgroundManager.LoadContent(this);
      backgroundManager.Reset();
      timeManager.LoadContent(this);
    }

    protected override void UnloadContent()
    {
      Content.Unload();
    }

    protected override void Update(GameTime gameTime)
    {
      // Frame time in seconds, e.g. 16.67 ms becomes about 0.0167.
      float dt = (float)gameTime.ElapsedGameTime.TotalMilliseconds / 1000f;

      //Allows the game to exit
      if (Keyboard.GetState(PlayerIndex.One).IsKeyDown(Keys.Escape))
        this.Exit();
      else if (Keyboard.GetState(PlayerIndex.One).IsKeyDown(Keys.F))
      {
        if (!isFullScreenKeyHeld)
        {
          graphics.IsFullScreen = !graphics.IsFullScreen;
          graphics.ApplyChanges();
          isFullScreenKeyHeld = true;
        }
      }
      else
        isFullScreenKeyHeld = false;

      if (introManager.isFinished)
      {
        // BoyBlock runs on every frame the button is down, while ButtonHold runs only on the first
        // frame of a press.
        if (Keyboard.GetState(PlayerIndex.One).IsKeyDown(Keys.A) || Keyboard.GetState(PlayerIndex.One).IsKeyDown(Keys.Space) ||
            GamePad.GetState(PlayerIndex.One).IsButtonDown(Buttons.A))
        {
          worldManager.BoyBlock();
          if (!isButtonHeld)
          {
            worldManager.ButtonHold();
            isButtonHeld = true;
          }
        }
        else if (isButtonHeld)
        {
          worldManager.ButtonRelease();
          isButtonHeld = false;
        }
        // WorldManager.Update returns the time step handed to the item generator, which may differ
        // from the real frame time.
        dt = worldManager.Update(dt);
        itemGenerator.Update(dt);
      }
      else
      {
        // Each frame the button is down calls PressButton; IntroManager decides whether that
        // advances a state or speeds playback.
        if (Keyboard.GetState(PlayerIndex.One).IsKeyDown(Keys.A) || Keyboard.GetState(PlayerIndex.One).IsKeyDown(Keys.Space) ||
            GamePad.GetState(PlayerIndex.One).IsButtonDown(Buttons.A))
        {
          introManager.PressButton();
        }
        introManager.Update(dt);
      }

      base.Update(gameTime);
    }

    /// <summary>
    /// Insets the viewport by 16 pixels on the left and right and 12 on the top and bottom; for
    /// 800x600 that gives (16, 12, 768, 576).
    /// </summary>
    protected Rectangle GetTitleSafeArea(float percent)
    {
      Rectangle retval = new Rectangle(
          graphics.GraphicsDevice.Viewport.X + 16,
          graphics.GraphicsDevice.Viewport.Y + 12,
          graphics.GraphicsDevice.Viewport.Width - 32,
          graphics.GraphicsDevice.Viewport.Height - 24
      );
      return retval;
    }

    protected override void Draw(GameTime gameTime)
    {

      // The background is drawn before the small target is bound here, and it receives the target
      // itself.
      backgroundManager.Draw(spriteBatch, graphics, smallTarget);

      GraphicsDevice.SetRenderTarget(smallTarget);

      // Point sampling keeps the low-resolution pixels sharp when the target is scaled up.
      spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied, SamplerState.PointClamp, null, null);

      if (introManager.isFinished)
        worldManager.Draw(spriteBatch);

      else
        introManager.Draw(spriteBatch, graphics, smallTarget);

      spriteBatch.End();

      GraphicsDevice.SetRenderTarget(null);

      GraphicsDevice.Clear(Color.Black);

      spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied, SamplerState.PointClamp, null, null);

      Rectangle viewRect = viewer.viewRect;
      // The offset is floored to whole pixels, so (3.7, -0.2) shifts the source rectangle by (3,
      // -1).
      viewRect.Offset((int)Math.Floor(viewer.viewOffset.X), (int)Math.Floor(viewer.viewOffset.Y)); 
      // Stretches only the viewer's part of the 256x192 target into the inset screen rectangle,
      // tinted by the world's display color.
      spriteBatch.Draw(smallTarget, TitleSafe, viewRect, worldManager.displayColor);

      spriteBatch.End();

      base.Draw(gameTime);
    }
  }
}
