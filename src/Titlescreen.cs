using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace RetroRacer
{
    /// <summary>
    /// Shows the title art and a flashing prompt until Enter is pressed, then hides itself and
    /// reports the start through Update.
    /// </summary>
    class Titlescreen
    {

        //Textures
        Texture2D TitleScreenTexture;
        Texture2D GameStartTexture;

        //Makes the text change color
        int ColorNumber;

        //visible and start stuff
        public bool bVisible;
        public bool bStart;

        //type of color the texture "press enter to start" should be.
        Color EnterColor;

        //Stuff for timing (Used for changing color)
        TimeSpan UpdateTime;
        TimeSpan LastUpdateTime;

        //Keyboard input
        KeyboardState keyState;

        //Theme song for the titlescreen.
        SoundEffect sfxTheme;
        bool bPlayTheme;


        public void Initialize()
        {
            bVisible = true;
            bStart = false;
            // Starts at 1 so the first colour change moves to Red, not White again.
            ColorNumber = 1; 
            EnterColor = Color.White;
            UpdateTime = TimeSpan.FromMilliseconds(500); 
            LastUpdateTime = TimeSpan.FromSeconds(0);
            // Set true here so Update plays the theme on its first visible frame and then clears
            // it.
            bPlayTheme = true;
        }

        //Loading all the "content" (textures and theme song)
        public void LoadContent(ContentManager Content)
        {
            TitleScreenTexture = Content.Load<Texture2D>("title");
            GameStartTexture = Content.Load<Texture2D>("pressenter");

            sfxTheme = Content.Load<SoundEffect>("retroracer"); 
        }

        //Where you can implement gameplay logic (Checking for input, timing etc en such)
        public bool Update(GameTime gameTime)
        {
            //If this screen isn't active stop updating it.

            if (bVisible == true)
            {
                //Play track once
                if (bPlayTheme)
                {
                    // Half volume, normal pitch, centred pan; fire-and-forget, so the theme is
                    // never stopped when the race starts.
                    sfxTheme.Play(0.5f, 0.0f, 0.0f);
                    bPlayTheme = false;
                }
                
                //Check for keyboard state
                keyState = Keyboard.GetState();

                //if enter is pressed the game will start
                if (keyState.IsKeyDown(Keys.Enter))
                {
                    bStart = true;
                    // Hiding the screen stops all further updates here, so bStart stays true and
                    // every later call returns true.
                    bVisible = false;
                }

                //Change the text "press enter to continue" color every 500 milisceconds
                if (gameTime.TotalGameTime - LastUpdateTime > UpdateTime)
                {
                    // Cycles 2, 3, 4, 5, 1, so one full colour round takes about five intervals,
                    // roughly 2.5 seconds.
                    if (ColorNumber < 5) ColorNumber = ColorNumber + 1;
                    else ColorNumber = 1;

                    switch (ColorNumber)
                    {
                        case 1: EnterColor = Color.White;
                            break;
                        case 2: EnterColor = Color.Red;
                            break;
                        case 3: EnterColor = Color.Blue;
                            break;
                        case 4: EnterColor = Color.Yellow;
                            break;
                        case 5: EnterColor = Color.Green;
                            break;
                    }

                    // Resetting to the current time rather than adding the interval lets small
                    // frame delays build up between changes.
                    LastUpdateTime = gameTime.TotalGameTime;
                }
            }
            return bStart;
        }

        //Drawing all the textures
        public void Draw(SpriteBatch spriteBatch)
        {
            if (bVisible == true)
            {
                spriteBatch.Draw(TitleScreenTexture, new Vector2(0,0), Color.White);
                // Only the prompt is tinted; the title image keeps its own colours through the
                // White tint.
                spriteBatch.Draw(GameStartTexture, new Vector2(123, 415), EnterColor);
            }
        }
    }
}
