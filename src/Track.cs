using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace RetroRacer
{
    /// <summary>
    /// Reads the hit-map pixel under each car to set road or dirt speed, crashes, checkpoints and
    /// laps.
    /// </summary>
    class Track
    {

        //Textures & sounds
        Texture2D TrackOneHitMap;
        Texture2D VisibleTrackTexture;
        Texture2D CheckpointTexture;
        SoundEffect sfxExplosion;

        //Checkpoints
        Vector2 CheckpointOnePosition;
        Vector2 CheckpointTwoPosition;

        //Keep a "chain" of colors (Since multiple pixels has the same color)
        Color[] bgColorArr;

        //Detected Color var decleration
        Color detectedColor;

        //Sounds only to be played once.
        public bool bActive;
        public bool bPlayExplosionOne;
        public bool bPlayExplosionTwo;
        
        
        public void Initialize()
        {
            // A one-colour buffer reused for every single-pixel read.
            bgColorArr = new Color[1];
            bActive = true;
            CheckpointOnePosition.X = 543; CheckpointOnePosition.Y = 125;
            CheckpointTwoPosition.X = 40; CheckpointTwoPosition.Y = 165;

            // Each flag allows one explosion sound per player and is never set back to true in
            // this class.
            bPlayExplosionOne = true;
            bPlayExplosionTwo = true;
        }

        //Load hitmap, visible track, checkpoint texture and explosion sound
        public void LoadContent(ContentManager Content)
        {
            TrackOneHitMap = Content.Load<Texture2D>("trackonehitmap");
            VisibleTrackTexture = Content.Load<Texture2D>("visibletrack");
            CheckpointTexture = Content.Load<Texture2D>("checkpoint");
            sfxExplosion = Content.Load<SoundEffect>("explosion");
        }

        //Update Player One, check for colors etc.
        public Player UpdatePlayerOne(Player playerOne)
        {
            if (bActive)
            {
                //Get the color below the car and store into an array.
                TrackOneHitMap.GetData<Color>(0, new Rectangle((int)playerOne.Position.X, (int)playerOne.Position.Y, 1, 1), bgColorArr, 0, 1);
                // Matches are exact colour values, so any other colour, such as a blended edge
                // pixel, changes nothing and keeps the last road or dirt setting.
                detectedColor = bgColorArr[0];

                //Check the color of the pixel 
                if (detectedColor == Color.LightGray)
                {
                    playerOne.dbgUnderground = "Road";
                    playerOne.CarMaxSpeed = 3;
                    playerOne.bIsOnDirt = false;
                }
                else if (detectedColor == Color.Black)
                {
                    playerOne.dbgUnderground = "Dirt";
                    playerOne.CarMaxSpeed = 1;
                    playerOne.bIsOnDirt = true;
                }
                else if (detectedColor == Color.Blue)
                {
                    playerOne.dbgUnderground = "Crash";
                    // Marks the car dead while the explosion sound is gated so it plays only once.
                    playerOne.bIsDead = true;

                    //Play explosion
                    if (bPlayExplosionOne)
                    {
                        sfxExplosion.Play(0.2f, 0.0f, 0.0f);
                        bPlayExplosionOne = false;
                    }
                }
                else if (detectedColor == Color.Yellow)
                {
                    playerOne.dbgUnderground = "CheckOne";
                    // Passing checkpoint one first is the rule that stops a lap from counting when
                    // the car drives the track backwards.
                    playerOne.bPassedCheckOne = true;
                }
                else if (detectedColor == Color.Green)
                {
                    playerOne.dbgUnderground = "CheckTwo";

                    //Only allow checkpoint two if checkpoint one has been passed.
                    if (playerOne.bPassedCheckOne)
                    {
                        playerOne.bPassedCheckTwo = true;
                    }
                }
                else if (detectedColor == Color.Red)
                {
                    
                    playerOne.dbgUnderground = "FinishLine";
                    //Only allow finish line (add lap) if both checkpoints has been crossed at least once.
                    if (playerOne.bPassedCheckTwo)
                    {
                        // Each frame on red adds a lap but then clears both flags, so a lap counts
                        // once per pass; the counter never stops at a target.
                        playerOne.iCurrentLap++;
                        playerOne.bPassedCheckOne = false;
                        playerOne.bPassedCheckTwo = false;
                    }
                }
            }
            //return player
            return playerOne;
        }


        //Same as Update player one basically. Could've been put into one and with playerOne, playerTwo parameters.
        //Since there was compliications sometimes with updating player one before this and therefor everything got screwed
        //this is a monkey hotfix
        public Player UpdatePlayerTwo(Player playerTwo)
        {
            if (bActive)
            {
                //Get the color below the car and store into an array.
                TrackOneHitMap.GetData<Color>(0, new Rectangle((int)playerTwo.Position.X, (int)playerTwo.Position.Y, 1, 1), bgColorArr, 0, 1);
                detectedColor = bgColorArr[0];

                //Check the color of the pixel 
                if (detectedColor == Color.LightGray)
                {
                    playerTwo.dbgUnderground = "Road";
                    playerTwo.CarMaxSpeed = 3;
                    playerTwo.bIsOnDirt = false;
                }
                else if (detectedColor == Color.Black)
                {
                    playerTwo.dbgUnderground = "Dirt";
                    playerTwo.CarMaxSpeed = 1;
                    playerTwo.bIsOnDirt = true;
                }
                else if (detectedColor == Color.Blue)
                {
                    playerTwo.dbgUnderground = "Crash";
                    playerTwo.bIsDead = true;

                    //Play Explosion.
                    if (bPlayExplosionTwo)
                    {
                        sfxExplosion.Play(0.2f, 0.0f, 0.0f);
                        bPlayExplosionTwo = false;
                    }
                }
                else if (detectedColor == Color.Yellow)
                {
                    playerTwo.dbgUnderground = "CheckOne";
                    playerTwo.bPassedCheckOne = true;
                }
                else if (detectedColor == Color.Green)
                {
                    playerTwo.dbgUnderground = "CheckTwo";

                    //Check if passed checkpoint one before checking checkpoint two.
                    if (playerTwo.bPassedCheckOne)
                    {
                        playerTwo.bPassedCheckTwo = true;
                    }
                }
                else if (detectedColor == Color.Red)
                {
                    playerTwo.dbgUnderground = "FinishLine";

                    //Check if passed both checkpoints (before checking finish line.)
                    if (playerTwo.bPassedCheckTwo)
                    {
                        playerTwo.iCurrentLap++;
                        playerTwo.bPassedCheckOne = false;
                        playerTwo.bPassedCheckTwo = false;
                    }
                }
            }
            return playerTwo;
        }

        //Draw the track both colors and texture.
        public void Draw(SpriteBatch spriteBatch)
        {
            if (bActive)
            {
                // The hit map is drawn first and the visible track over it, so the hit map shows
                // only where the track image is transparent.
                spriteBatch.Draw(TrackOneHitMap, new Vector2(0,0), Color.White);
                spriteBatch.Draw(VisibleTrackTexture, new Vector2(0,0), Color.White);
            }
        }

        //Checkpoint texture seperate because for whatever reason it also returned the color and messed the colors up
        public void DrawCheckpoints(SpriteBatch spriteBatch)
        {
            if (bActive)
            {
                // Checkpoint images are only drawn on screen; lap checks read the hit map texture,
                // not these sprites.
                spriteBatch.Draw(CheckpointTexture, CheckpointOnePosition, Color.White);
                spriteBatch.Draw(CheckpointTexture, CheckpointTwoPosition, Color.White);
            }
        }
        
    }
}
