using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace RetroRacer
{
    /// <summary>
    /// One car; player number picks its keys, start spot and sprite, while Track sets ground speed,
    /// death and laps from outside.
    /// </summary>
    class Player
    {
        //Car acceration!
        private const float consAcceleration = 0.05f;
        
        //Car Breaking!
        private const float consBreaking = 0.1f;

        // How fast the car should rotate
        private const float consRotationSpeed = 0.07f;

        //How fast bounce should stop
        private const float consBounceStop = 0.05f;

        //How fast the car should bounce after a collision.
        private const float bounceVelocity = 10.0f;

        //TEXTURES
        //Sprite strip
        private Texture2D CarSpriteStrip;
        //Hitbox debug texture 
        private Texture2D HitBoxDebug;
        //Explosion sprite strip 
        private Texture2D ExplosionSpriteStrip;

        //Input stuff
        //Keyboard state
        KeyboardState keyState; 

        //For future input to save the state of key previously pressed.
        KeyboardState previousKeyState;
        
        //Sound for engine.
        SoundEffect sfxEngine;
        float sfxVolume;

        //What is player N 
        public bool bPlayerOne;
        /// <summary>
        /// Players three and four get no start spot, no sprite strip and no keys, so only one and
        /// two can drive.
        /// </summary>
        public bool bPlayerTwo;
        public bool bPlayerThree;
        public bool bPlayerFour;


        //Animations for the Car and the Explosions
        private Animation.Animation CarAnimation;
        public Animation.Animation ExplosionAnimation;
      
        //Positions
        public Vector2 Position;

        //Speed related
        public int CarMaxSpeed;
        public double CarSpeed;
        public Vector2 CarSpeedVec;
        public float CarRotation;
        
        //hitbox
        public Rectangle bounceBox;
        public Vector2 bounceVector;

        //bool if the car is bouncing and such
        public bool bIsBouncing;
        public bool bIsDead;
        public bool bIsOnDirt;

     
        //bool if the player is able to move and is on the screen, All the States.
        public bool bActive;
        public bool bPassedCheckOne;
        public bool bPassedCheckTwo;
        /// <summary>
        /// Starts at 1, so after one counted lap the value is 2.
        /// </summary>
        public int iCurrentLap; //Lap count, should be reset on play again
        /// <summary>
        /// Movement, input and engine sound all wait on this, so a car stands still until it is
        /// set.
        /// </summary>
        public bool bRaceStart; //Does not allow the car/player to move unless this is true
        public int iScore;

       
        public int iScreenWidth;
        public int iScreenHeight;
        
        //dbgUndergdround is deprecated
        public string dbgUnderground;


        /// <summary>
        /// Player number has to be set before LoadContent, which picks the sprite strip from these
        /// flags.
        /// </summary>
        public void Initialize(int PlayerNumber, int ScreenWidth, int ScreenHeigth)
        {
            iScreenHeight = ScreenHeigth;
            iScreenWidth = ScreenWidth;
            bIsBouncing = false;
            bIsDead = false;
            bActive = true;
            bRaceStart = false;
            bPassedCheckOne = false;
            bPassedCheckTwo = false;
            iCurrentLap = 1;
            iScore = 0;
            
            Position.X = 100;
            Position.Y = 100;

            // Pi over 2 points the car right, since the velocity below uses sin for X and minus
            // cos for Y.
            CarRotation = MathHelper.PiOver2;
            

            //Set the appropriate position and player nr.
            if (PlayerNumber == 1)
            {
                 bPlayerOne = true;
                 bPlayerTwo = false;
                 bPlayerThree = false;
                 bPlayerFour = false;
                 Position.X = 280;
                 // Player two starts 20 pixels below player one on the same X.
                 Position.Y = 405;
            }

            else if (PlayerNumber == 2)
            {
                 bPlayerOne = false;
                 bPlayerTwo = true;
                 bPlayerThree = false;
                 bPlayerFour = false;
                 Position.X = 280;
                 Position.Y = 425;
            }

            else if (PlayerNumber == 3)
            {
                 bPlayerOne = false;
                 bPlayerTwo = false;
                 bPlayerThree = true;
                 bPlayerFour = false;
            }

            else if (PlayerNumber == 4)
            {
                 bPlayerOne = false;
                 bPlayerTwo = false;
                 bPlayerThree = false;
                 bPlayerFour = true;
            }

            CarAnimation = new Animation.Animation();

            // Road top speed; Track lowers it to 1 on dirt and raises it back on road.
            CarMaxSpeed = 3;
            
            //DEPRACATED
            dbgUnderground = "";
        }

        public void InitializeAnimation()
        {
            ExplosionAnimation = new Animation.Animation();

            // The same setup is repeated in LoadContent, so whichever runs last replaces this
            // animation.
            ExplosionAnimation.Initialize(ExplosionSpriteStrip, new Vector2(650, 490), 16, 16, 6, 100, Color.White, 1.0f, false);
          
            
        }

        
       
        public void LoadContent(ContentManager content)
        {
            //Load the sprite strip of the car.
            if (bPlayerOne) CarSpriteStrip = content.Load<Texture2D>("carspritestrip");
            else if (bPlayerTwo) CarSpriteStrip = content.Load<Texture2D>("carspritestripp2");

            // The car animation takes Position as it is now, so Initialize must run first for the
            // start spot to show.
            CarAnimation.Initialize(CarSpriteStrip, Position, 16, 16, 2, 100, Color.White, 1.0f, true);


            // Load the explosion.
            ExplosionSpriteStrip = content.Load<Texture2D>("explosionspritestrip");

            ExplosionAnimation = new Animation.Animation();

            // Six 16-pixel frames at 100 ms each with no loop, so the explosion plays once, about
            // 0.6 seconds.
            ExplosionAnimation.Initialize(ExplosionSpriteStrip, new Vector2(650, 490), 16, 16, 6, 100, Color.White, 1.0f, false);

            //Load engine sound
            sfxEngine = content.Load<SoundEffect>("engine");
            
            //DEPRACATED
            HitBoxDebug = content.Load<Texture2D>("whitesquare");

        }

        
        public void Update(GameTime gameTime)
        {
          
            //if the players are alive and able to move then update them
            if (bActive)
            {
                if (bIsDead == false)
                {
                    //Update the car & animation per frame
                    CarAnimation.Update(gameTime);

                    //Update car vector
                    CarSpeedVec.X = (float)(Math.Sin(CarRotation) * CarSpeed);
                    // Rotation 0 points up the screen because screen Y grows downward; for example
                    // speed 3 at Pi over 2 gives a step of (3, 0).
                    CarSpeedVec.Y = (float)(-Math.Cos(CarRotation) * CarSpeed); 

                    //if the car is bouncing then bounce it.
                    if (bIsBouncing)
                    {
                        CarSpeedVec.X = CarSpeedVec.X + (bounceVector.X * bounceVelocity);
                        // The bounce push is added on top of driving speed, ten pixels per frame
                        // per unit of bounceVector, and lasts as long as bIsBouncing stays set.
                        CarSpeedVec.Y = CarSpeedVec.Y + (bounceVector.Y * bounceVelocity); 
                    }

                    //Update the position of the car
                    Position += CarSpeedVec;

                    //if the car goes off the left or right end of the screen
                    if (Position.X <= 5)
                    {
                        Position.X = 5;
                    }
                    else if (Position.X >= iScreenWidth - 5)
                    {
                        // Keeps the car at least 5 pixels inside each edge, which also keeps the
                        // one-pixel hit-map read inside the texture.
                        Position.X = iScreenWidth - 5;
                    }

                    //Same with up and down the screen
                    if (Position.Y <= 5)
                    {
                        Position.Y = 5;
                    }
                    else if (Position.Y > iScreenHeight - 5)
                    {
                        Position.Y = iScreenHeight - 5;
                    }

                    //Rotate the animation to fit the direction
                    CarAnimation.Rotation = CarRotation;

                    //The faster you drive the faster the frames on the car will play.
                    CarAnimation.iFrameTime = 100 - (int)(CarSpeed * 10);

                    //Stop the animation if standing still
                    if (CarSpeed == 0) CarAnimation.iFrameTime = 1000000;

                    ///Update the animation Position
                    CarAnimation.vecPosition = Position;

                    //Update the hitbox of the car
                    bounceBox = new Rectangle((int)CarAnimation.vecPosition.X - 4, (int)CarAnimation.vecPosition.Y - 4, 8, 8); 
                }
                else
                {
                    //If dead don't allow the car to move, stop the damn thing all together -> Play Explosion
                    CarSpeed = 0;
                    // While dead the car sprite is hidden and the explosion is drawn at the crash
                    // spot instead.
                    ExplosionAnimation.vecPosition = Position; 
                    ExplosionAnimation.Update(gameTime);
                }
            }

            // Input is still read after a crash, so rotation keeps changing while dead, but speed
            // is reset to 0 each frame.
            if (bRaceStart)
            {
                if (bPlayerOne)
                {
                    //Get keyboard states
                    keyState = Keyboard.GetState(); 

                    //UP-ARROW is pressed accelerate
                    if (keyState.IsKeyDown(Keys.Up))
                    {
                        //Accelerate the car, while not reversing. (If reversing it'll have to slow down first before accelerating again)
                        if (CarSpeed < CarMaxSpeed && !keyState.IsKeyDown(Keys.Down))
                            CarSpeed = CarSpeed + consAcceleration;

                        //If going to fast slow down to "max-speed"
                        if (CarSpeed > CarMaxSpeed)
                            CarSpeed = CarSpeed - consAcceleration;
                    }
                    //If up-arrow is not down
                    else
                    {
                        if (keyState.IsKeyDown(Keys.Up) == false)
                        {
                            //Slowly slow down when up-arrow is not pressed.
                            if (CarSpeed > 0)
                                CarSpeed -= consAcceleration;

                            // Slow down the car if it's on dirt, and not on road. 
                            if (CarSpeed > 0 && bIsOnDirt)
                                CarSpeed -= consAcceleration;

                            //Don't allow the CarSpeed to go lower than 0
                            if (CarSpeed < 0)
                                CarSpeed = 0;
                        }
                    }
                    //Down-Arrow is pressed, breaking.
                    if (keyState.IsKeyDown(Keys.Down))
                    {
                        //Brake the car
                        if (CarSpeed > 0)
                            CarSpeed -= consBreaking;

                        //Don't allow the CarSpeed to go lower than 0
                        if (CarSpeed < 0)
                            CarSpeed = 0;
                    }

                    //Left-arrow is pressed, rotate left
                    if (keyState.IsKeyDown(Keys.Left))
                    {
                        //Rotate slowly (or a certain amount per update)
                        if (CarRotation >= -MathHelper.Pi && CarRotation <= MathHelper.Pi)
                            CarRotation -= consRotationSpeed;

                        //Resets the car to 'beginning' since the car can rotate a full 360 degree it'll be weird if it goes "back" to beginning. (Plus we rely on the CarRotation variable for the animation)
                        if (CarRotation < -MathHelper.Pi) CarRotation = MathHelper.Pi;
                    }

                    //same as left arrow just opposite direction.
                    if (keyState.IsKeyDown(Keys.Right))
                    {

                        if (CarRotation <= MathHelper.Pi && CarRotation >= -MathHelper.Pi)
                            CarRotation += consRotationSpeed;

                        // Going past Pi wraps to minus Pi, keeping rotation in the range minus Pi
                        // to Pi.
                        if (CarRotation > MathHelper.Pi) CarRotation = -MathHelper.Pi;
                    }
                }

                if (bPlayerTwo)
                {
                    //Get keyboard states
                    keyState = Keyboard.GetState(); 

                    //w  is pressed accelerate
                    if (keyState.IsKeyDown(Keys.W))
                    {
                        //Accelerate the car, while not reversing. (If reversing it'll have to slow down first before accelerating again)
                        if (CarSpeed < CarMaxSpeed && !keyState.IsKeyDown(Keys.S))
                            CarSpeed = CarSpeed + consAcceleration;

                        //If going to fast slow down to "max-speed"
                        if (CarSpeed > CarMaxSpeed)
                            CarSpeed = CarSpeed - consAcceleration;
                    }
                    //If w is not down
                    else
                    {
                        if (keyState.IsKeyDown(Keys.W) == false)
                        {
                            //Slowly slow down when w is not pressed.
                            if (CarSpeed > 0)
                                CarSpeed -= consAcceleration;

                            // Slow down the car if it's on dirt, and not on road.
                            if (CarSpeed > 0 && bIsOnDirt)
                                CarSpeed -= consAcceleration;

                            //Don't allow the CarSpeed to go lower than 0
                            if (CarSpeed < 0)
                                CarSpeed = 0;
                        }
                    }
                    //S is pressed, breaking.
                    if (keyState.IsKeyDown(Keys.S))
                    {
                        //Brake the car
                        if (CarSpeed > 0)
                            CarSpeed -= consBreaking;

                        //Don't allow the CarSpeed to go lower than 0
                        if (CarSpeed < 0)
                            CarSpeed = 0;
                    }

                    //A is pressed, rotate left
                    if (keyState.IsKeyDown(Keys.A))
                    {
                        //Rotate slowly (or a certain amount per update)
                        if (CarRotation >= -MathHelper.Pi && CarRotation <= MathHelper.Pi)
                            CarRotation -= consRotationSpeed;

                        //Resets the car to 'beginning' since the car can rotate a full 360 degree it'll be weird if it goes "back" to beginning. (Plus we rely on the CarRotation variable for the animation)
                        if (CarRotation < -MathHelper.Pi) CarRotation = MathHelper.Pi;
                    }

                    //same as left.
                    if (keyState.IsKeyDown(Keys.D))
                    {

                        if (CarRotation <= MathHelper.Pi && CarRotation >= -MathHelper.Pi)
                            CarRotation += consRotationSpeed;

                        if (CarRotation > MathHelper.Pi) CarRotation = -MathHelper.Pi;
                    }
                }

                //Play the engine sound with a pitch depending on speed.
                sfxVolume = (float)(-0.6f + 0.3f * CarSpeed);
                // A new engine sound is started on every frame after the race starts, at very low
                // volume.
                sfxEngine.Play(0.05f, sfxVolume, 0.0f);
             }
            
        }

        //Draw the car/explosion animations
        public void Draw(SpriteBatch spriteBatch)
        {
            if (!bIsDead)
            {
                CarAnimation.Draw(spriteBatch);
            }
            else
            {
                ExplosionAnimation.Draw(spriteBatch);
            }
            
        }

        
    }
}
