using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Animation
{
    /// <summary>
    /// Plays a sprite strip, equally wide frames side by side, one frame after another, and draws
    /// the current frame centred on its position.
    /// </summary>
    class Animation
    {
        //The sprite strip
        Texture2D SpriteStrip;

        //Tint and scale of the frame drawn
        Color color;
        float fScale;

        //Turn of the frame drawn
        public float Rotation;

        //Milliseconds since the last frame change, and how long one frame shows
        int iElapsedTime;
        public int iFrameTime;

        //Frames in the strip and the one shown now
        int iFrameCount;
        int iCurrentFrame;

        //Size of one frame
        int iFrameWidth;
        int iFrameHeight;

        //Starts over after the last frame, else plays once and is no longer drawn
        bool bLooping;
        bool bActive;

        //Centre of the frame on the screen
        public Vector2 vecPosition;


        public void Initialize(Texture2D texture, Vector2 position, int frameWidth, int frameHeight, int frameCount, int frameTime, Color tint, float scale, bool looping)
        {
            SpriteStrip = texture;
            vecPosition = position;
            iFrameWidth = frameWidth;
            iFrameHeight = frameHeight;
            iFrameCount = frameCount;
            iFrameTime = frameTime;
            color = tint;
            fScale = scale;
            bLooping = looping;

            iElapsedTime = 0;
            iCurrentFrame = 0;
            bActive = true;
        }

        public void Update(GameTime gameTime)
        {
            if (bActive)
            {
                iElapsedTime += (int)gameTime.ElapsedGameTime.TotalMilliseconds;

                //Next frame once the frame time has passed
                if (iElapsedTime > iFrameTime)
                {
                    iCurrentFrame++;

                    //After the last frame start over, or stop when not looping
                    if (iCurrentFrame == iFrameCount)
                    {
                        iCurrentFrame = 0;
                        if (!bLooping) bActive = false;
                    }

                    iElapsedTime = 0;
                }
            }
        }

        public void Draw(SpriteBatch spriteBatch)
        {
            if (bActive)
            {
                spriteBatch.Draw(SpriteStrip, vecPosition, new Rectangle(iCurrentFrame * iFrameWidth, 0, iFrameWidth, iFrameHeight), color, Rotation, new Vector2(iFrameWidth / 2, iFrameHeight / 2), fScale, SpriteEffects.None, 0);
            }
        }
    }
}
