/*
 * Computes a camera window inside a fixed screen-sized area that frames two focus points. Update
 * builds a target window at least minWidth wider than the gap between the points, keeps the
 * screen's aspect ratio and clamps it to the screen. It then eases the current corners toward that
 * target at zoomSpeed, snapping within one unit, and writes the result into viewRect. While
 * shaking, viewOffset gets a new random direction of length 2 every 0.05 s. ZoomToUpdate and Reset
 * change the targets the following Updates move toward.
 */
using System;
using System.Linq;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace GirlfriendVSBoyfriend
{
    public class Viewer
    {
        public float zoomSpeed = 50;

        //View Windows Stuff
        public Rectangle viewRect;
        public Vector2 viewOffset;
        public Vector2 focusPoint1;
        public Vector2 focusPoint2;
        public Vector2 topLeft;
        public Vector2 bottomRight;
        public float startWidth;
        public float minWidth;

        private int screenWidth;
        private int screenHeight;
        private float ratio;
        private Random random;
        private bool isShaking = false;
        private float timeStep = 0;

        public Viewer( int viewWidth, int viewHeight, int maxw, int minw)
        {
            //Static Viewing Options
            viewRect = new Rectangle(0, 0, viewWidth, viewHeight);
            screenWidth = viewWidth;
            screenHeight = viewHeight;
            minWidth = minw;
            startWidth = minWidth;

            // Height over width; for example, 800x480 gives 0.6, which ties the window's height to
            // its width.
            ratio = (float)screenHeight / screenWidth;
            random = new Random();

            //Dynamic View Options
            viewOffset = new Vector2();
            focusPoint1 = new Vector2(0,0);
            focusPoint2 = new Vector2(screenWidth,screenHeight);
            topLeft = focusPoint1;
            bottomRight = focusPoint2;
        }

        public void Update(float dt)
        {
            //New position of View Window
            float wdiff = Math.Abs(focusPoint2.X - focusPoint1.X);
            // The target width is the gap plus the margin, capped at the screen width. With a
            // screen 800 wide, points at X 100 and 300 and minWidth 200, the width is 400, and
            // nLeft is 100 + 100 - 200 = 0.
            float minWidth2 = Math.Min(screenWidth, wdiff + minWidth);
            float nLeft = wdiff / 2 + focusPoint1.X - minWidth2 / 2;

            float hdiff = Math.Abs(focusPoint2.Y - focusPoint1.Y);
            // The height comes from the width to keep the aspect ratio; hdiff is used only to
            // centre the window vertically.
            float nHeight = minWidth2 * ratio;
            float nTop = hdiff / 2 + focusPoint1.Y - nHeight / 2;

            // The right and bottom clamps run before the left and top ones; since the size never
            // exceeds the screen, the window ends up fully inside it.
            if( nLeft + minWidth2 > screenWidth)
            {
                nLeft = screenWidth - minWidth2;
            }

            if( nTop + nHeight > screenHeight)
            {
                nTop = screenHeight - nHeight;
            }

            if( nLeft < 0 )
            {
                nLeft = 0;
            }

            if( nTop < 0 )
            {
                nTop = 0;
            }

            //Move View Window
            float dimDif = nLeft - topLeft.X;
            // A squared gap under 1 means the edge is within one unit and snaps; otherwise it
            // moves zoomSpeed * dt of the remaining gap, which is 0.8 with the default 50 and dt
            // 0.016.
            if (dimDif * dimDif < 1)
            {
                topLeft.X = nLeft;
            }
            else
            {
                topLeft.X += (nLeft - topLeft.X) * zoomSpeed * dt;
            }

            dimDif = nTop - topLeft.Y;
            if (dimDif * dimDif < 1)
            {
                topLeft.Y = nTop;
            }
            else
            {
                topLeft.Y += (nTop - topLeft.Y) * zoomSpeed * dt;
            }

            dimDif = nLeft + minWidth2 - bottomRight.X;
            if (dimDif * dimDif < 1)
            {
                bottomRight.X = nLeft + minWidth2;
            }
            else
            {
                bottomRight.X += (nLeft + minWidth2 - bottomRight.X) * zoomSpeed * dt;
            }

            dimDif = nTop + nHeight - bottomRight.Y;
            if (dimDif * dimDif < 1)
            {
                bottomRight.Y = nTop + nHeight;
            }
            else
            {
                bottomRight.Y += (nTop + nHeight - bottomRight.Y) * zoomSpeed * dt;
            }

            // Only one side per axis is clamped, because of the else-if.
            if( topLeft.X < 0 )
            {
                topLeft.X = 0;
            }
            else if (bottomRight.X > screenWidth )
            {
                bottomRight.X = screenWidth;
            }

            if( topLeft.Y < 0)
            {
                topLeft.Y = 0;
            }
            else if (bottomRight.Y > screenHeight)
            {
                bottomRight.Y = screenHeight;
            }

            //Set Viewing Section
            viewRect.X = (int)Math.Floor(topLeft.X);
            viewRect.Y = (int)Math.Floor(topLeft.Y);
            viewRect.Width = (int)Math.Ceiling(bottomRight.X - topLeft.X);
            viewRect.Height = (int)Math.Ceiling(bottomRight.Y - topLeft.Y);

            //Shaking View
            if (isShaking)
            {
                timeStep += dt;
                if (timeStep > .05f)
                {
                    timeStep = 0;
                    // Each axis gets a value in [-0.5, 0.49], and the vector is normalized and
                    // scaled so the offset is always 2 long.
                    viewOffset.X = ((random.Next(100) / 100f) - .5f);
                    viewOffset.Y = ((random.Next(100) / 100f) - .5f);
                    viewOffset.Normalize();
                    viewOffset *= 2;
                }
            }
        }

        public bool Shake
        {
            get { return isShaking; }
            set 
            {
                // Any change of state clears the timer and offset, so turning shaking off removes
                // the jitter at once.
                if (isShaking != value)
                {
                    timeStep = 0;
                    viewOffset = new Vector2();           
                }

                isShaking = value; 
            }
        }

        public void ZoomToUpdate(Vector2 pos, float width, float speed)
        {
            // With both points equal, the window becomes min(screen width, width) wide and centred
            // on pos.
            focusPoint1 = pos;
            focusPoint2 = pos;
            minWidth = width;
            zoomSpeed = speed;
        }

        public Vector2 WorldToView(Vector2 v)
        {
            // Scales by 3 and does not depend on viewRect or the current zoom.
            v.X *= 3;
            v.Y *= 3;
            return v;
        }

        public void Reset()
        {
            focusPoint1 = new Vector2(0, 0);
            focusPoint2 = new Vector2(screenWidth, screenHeight);
            // Restores the starting margin and default zoom speed, and the Shake setter clears any
            // offset.
            minWidth = startWidth;
            zoomSpeed = 50;
            viewRect.X = 0;
            viewRect.Y = 0;
            viewRect.Width = screenWidth;
            viewRect.Height = screenHeight;
            Shake = false;
        }
    }
}
