/*
 * Runs a two-player car race in a fixed 640×480 full screen, with a title screen, a start
 * countdown, car-to-car bumps, a lap HUD and a game-over pause. Each frame, Update checks for exit
 * input and takes the countdown flag from the title screen. It then moves each car and passes it
 * through the track, and finally resolves collisions, advances the countdown and checks for a
 * winner, in that order. Draw layers the track, cars, checkpoints, countdown, HUD, game-over text
 * and title screen. Race state is shared through flags: bCountdownActive, bPause and bPlayGameOver
 * here, plus bRaceStart, bStart and the explosion flags on the other objects.
 */
using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Animation;

namespace RetroRacer {
	/// <summary>
	/// This is the main type for your game
	/// </summary>
	public class Game1 : Microsoft.Xna.Framework.Game {
		GraphicsDeviceManager graphics;
		SpriteBatch spriteBatch;
		Titlescreen titleScreen;
		Player playerOne;
		Player playerTwo;
		Track trackOne;
		SoundEffect sfxGameOver;
		bool bPlayGameOver;
		KeyboardState keyState;
		/// <summary>
		/// Set when a race ends; while it is set, CatchWinner waits for Enter instead of checking
		/// for a winner, and DrawGameOver shows its text.
		/// </summary>
		bool bPause;
		SpriteFont gameFont;
		SpriteFont hudFont;
		// Bounce vars
		Vector2 bounceVector;
		/// <summary>
		/// Each car's push direction from the last frame the cars overlapped, signed to point away
		/// from the other car; zeroed once they no longer overlap.
		/// </summary>
		Vector2 bouncePlayerOne;
		Vector2 bouncePlayerTwo;
		// Race countdown
		bool bInitCountdown;
		/// <summary>
		/// Overwritten every frame from titleScreen.Update, so clearing it in CountDownUpdate only
		/// holds while the title screen also reports false; the countdown's end clears
		/// titleScreen.bStart in the same step.
		/// </summary>
		bool bCountdownActive;
		int iCountdown;
		TimeSpan countdownLength;
		TimeSpan lastCountdownUpdate;

		public Game1() {
			graphics = new GraphicsDeviceManager( this );
			Content.RootDirectory = "Content";
			// The back buffer size matches the 640 and 480 passed to each Player.Initialize.
			graphics.IsFullScreen = true;
			graphics.PreferredBackBufferWidth = 640;
			graphics.PreferredBackBufferHeight = 480;
		}

		protected override void Initialize() {
			// These objects are created before base.Initialize, which calls LoadContent, so they
			// exist when LoadContent hands them the content manager.
			titleScreen = new Titlescreen();
			titleScreen.Initialize();
			playerOne = new Player();
			playerOne.Initialize( 1, 640, 480 );
			playerTwo = new Player();
			playerTwo.Initialize( 2, 640, 480 );
			trackOne = new Track();
			trackOne.Initialize();

			// Init race countdown
			countdownLength = TimeSpan.FromSeconds( 1.0 );
			iCountdown = 3;
			bCountdownActive = false;
			bInitCountdown = false;

			// Init game is paused
			bPause = false;
			bPlayGameOver = true;

			base.Initialize();
		}

		protected override void LoadContent() {
			spriteBatch = new SpriteBatch( GraphicsDevice );
			gameFont = Content.Load<SpriteFont>( "gameFont" );
			hudFont = Content.Load<SpriteFont>( "hudFont" );
			titleScreen.LoadContent( Content );
			playerOne.LoadContent( Content );
			playerTwo.LoadContent( Content );
			trackOne.LoadContent( Content );
			sfxGameOver = Content.Load<SoundEffect>( "gameover" );
		}

		protected override void UnloadContent() {
			// noop
		}

		protected override void Update( GameTime gameTime ) {
			GamePadState gamepadInput = GamePad.GetState( PlayerIndex.One );
			GamePadButtons gamepadButtonInput = gamepadInput.Buttons;

			// Allows the game to exit
			if( gamepadButtonInput.Back == ButtonState.Pressed ) {
				Exit();
			}

			keyState = Keyboard.GetState();

			if( keyState.IsKeyDown( Keys.Escape ) ) {
				Exit();
			}
			// Update pre-race countdown state
			bCountdownActive = titleScreen.Update( gameTime );

			// Update firstplayer
			playerOne.Update( gameTime );
			// The track returns the player and the result is stored back, so the track's changes
			// are in place before the collision check.
			playerOne = trackOne.UpdatePlayerOne( playerOne );

			// Update secondplayer
			playerTwo.Update( gameTime );
			playerTwo = trackOne.UpdatePlayerTwo( playerTwo );

			// Detect colisions
			CarCollisionDetection();

			// Update race countdown
			CountDownUpdate( gameTime );

			// Is someone the winner?
			CatchWinner();

			// base Update
			base.Update( gameTime );
		}

		protected override void Draw( GameTime gameTime ) {
			GraphicsDevice.Clear( Color.CornflowerBlue );
			// Begin with no arguments draws in call order, so later calls land on top and the
			// title screen covers everything.
			spriteBatch.Begin();
			trackOne.Draw( spriteBatch );
			playerOne.Draw( spriteBatch );
			playerTwo.Draw( spriteBatch );
			trackOne.DrawCheckpoints( spriteBatch );
			DrawCountdown( spriteBatch );
			DrawHud( spriteBatch );
			DrawGameOver( spriteBatch );
			titleScreen.Draw( spriteBatch );
			spriteBatch.End();
			base.Draw( gameTime );
		}

		/// <summary>
		/// When the bounce boxes overlap, takes the absolute X and Y gaps between the cars and
		/// scales them with CollisionVectorToOne. Each car gets that vector signed to point away
		/// from the other car. For player one at (100, 50) and player two at (97, 49), the gaps (3,
		/// 1) become (0.75, 0.25); player one gets (0.75, 0.25) and player two gets (-0.75, -0.25).
		/// Equal X falls into the else branch, so player one is pushed toward negative X.
		/// </summary>
		public void CarCollisionDetection() {
			// Collision Detection
			if( playerOne.bounceBox.Intersects( playerTwo.bounceBox ) ) {
				if( playerOne.Position.X > playerTwo.Position.X ) {
					bounceVector.X = (playerOne.Position.X - playerTwo.Position.X);

					if( playerOne.Position.Y > playerTwo.Position.Y ) {
						bounceVector.Y = (playerOne.Position.Y - playerTwo.Position.Y);
						bounceVector = CollisionVectorToOne( bounceVector );
						bouncePlayerOne = bounceVector;
						bouncePlayerTwo.X = (bounceVector.X * -1);
						bouncePlayerTwo.Y = (bounceVector.Y * -1);
					}
					else {
						bounceVector.Y = (playerTwo.Position.Y - playerOne.Position.Y);
						bounceVector = CollisionVectorToOne( bounceVector );
						bouncePlayerOne.X = (bounceVector.X);
						bouncePlayerOne.Y = (bounceVector.Y * -1);
						bouncePlayerTwo.X = (bounceVector.X * -1);
						bouncePlayerTwo.Y = (bounceVector.Y);
					}
				}
				else {
					bounceVector.X = (playerTwo.Position.X - playerOne.Position.X);

					if( playerOne.Position.Y > playerTwo.Position.Y ) {
						bounceVector.Y = (playerOne.Position.Y - playerTwo.Position.Y);
						bounceVector = CollisionVectorToOne( bounceVector );
						bouncePlayerOne.X = (bounceVector.X * -1);
						bouncePlayerOne.Y = (bounceVector.Y);
						bouncePlayerTwo.X = (bounceVector.X);
						bouncePlayerTwo.Y = (bounceVector.Y * -1);
					}
					else {
						bounceVector.Y = (playerTwo.Position.Y - playerOne.Position.Y);
						bounceVector = CollisionVectorToOne( bounceVector );
						bouncePlayerOne.X = (bounceVector.X * -1);
						bouncePlayerOne.Y = (bounceVector.Y * -1);
						bouncePlayerTwo = bounceVector;
					}
				}

				playerOne.bounceVector = bouncePlayerOne;
				playerTwo.bounceVector = bouncePlayerTwo;
				playerOne.bIsBouncing = true;
				playerTwo.bIsBouncing = true;
			}
			else {
				// With no overlap, all push vectors and bouncing flags are cleared, so bIsBouncing
				// is true only on frames where the boxes overlap.
				bouncePlayerOne.X = 0;
				bouncePlayerOne.Y = 0;
				bouncePlayerTwo.X = 0;
				bouncePlayerTwo.Y = 0;
				bounceVector.X = 0;
				bounceVector.Y = 0;
				playerOne.bIsBouncing = false;
				playerTwo.bIsBouncing = false;
			}
		}

		// Convert vector x,l for bounce to values between 0 -> 1
		public Vector2 CollisionVectorToOne( Vector2 bounceVector ) {
			// Callers pass two non-negative distances, and the result shares out a total of 1
			// between the axes in proportion to them, so the larger axis gets the larger share.
			// For (3, 1) the result is (0.75, 0.25). For (0, 5) the result is (0, 1). Equal
			// distances, including (0, 0), give (1, 0.5).
			if( bounceVector.X > bounceVector.Y ) {
				// The divisor is the larger of two non-negative values, so it is above zero here.
				// Y first holds the ratio r, then X = 1/(1+r), which equals x/(x+y).
				bounceVector.Y = bounceVector.Y / bounceVector.X;
				bounceVector.X = 1 / (1 + bounceVector.Y);
				bounceVector.Y = 1 - bounceVector.X;
			}
			else if( bounceVector.X < bounceVector.Y ) {
				bounceVector.X = bounceVector.X / bounceVector.Y;
				bounceVector.Y = 1 / (1 + bounceVector.X);
				bounceVector.X = 1 - bounceVector.Y;
			}
			else {
				bounceVector.X = 1;
				bounceVector.Y = 0.5f;
			}

			return bounceVector;
		}

		/// <summary>
		/// Lists player one's speed, rotation, surface, lap and checkpoint flags, plus the unsigned
		/// scaled bounceVector, in a column at x = 10, 20 pixels apart.
		/// </summary>
		public void DrawDebugCarInfo( SpriteBatch spriteBatch ) {
			spriteBatch.DrawString( gameFont, "Car Speed: " + playerOne.CarSpeed, new Vector2( 10, 200 ), Color.White );
			spriteBatch.DrawString( gameFont, "Car Rotation: " + playerOne.CarRotation, new Vector2( 10, 220 ), Color.White );
			spriteBatch.DrawString( gameFont, "Car Surface: " + playerOne.dbgUnderground, new Vector2( 10, 240 ), Color.White );
			spriteBatch.DrawString( gameFont, "Car BounceX: " + bounceVector.X, new Vector2( 10, 260 ), Color.White );
			spriteBatch.DrawString( gameFont, "Car BounceY: " + bounceVector.Y, new Vector2( 10, 280 ), Color.White );
			spriteBatch.DrawString( gameFont, "PlayerOne Lap: " + playerOne.iCurrentLap, new Vector2( 10, 300 ), Color.White );
			spriteBatch.DrawString( gameFont, "CheckOne: " + playerOne.bPassedCheckOne, new Vector2( 10, 320 ), Color.White );
			spriteBatch.DrawString( gameFont, "CheckTwo: " + playerOne.bPassedCheckTwo, new Vector2( 10, 340 ), Color.White );
		}

		/// <summary>
		/// The first active frame records the start time. After that, each frame more than
		/// countdownLength past the last tick lowers iCountdown by one. From 3, the race starts a
		/// little over three seconds in, because each tick waits for a frame strictly past one
		/// second and restarts timing from that frame.
		/// </summary>
		public void CountDownUpdate( GameTime gameTime ) {
			if( bCountdownActive ) {
				if( !bInitCountdown ) {
					lastCountdownUpdate = gameTime.TotalGameTime;
					bInitCountdown = true;
				}

				if( gameTime.TotalGameTime - lastCountdownUpdate > countdownLength ) {
					iCountdown--;
					lastCountdownUpdate = gameTime.TotalGameTime;
				}

				// Reaching 0 releases both cars and restores the counter and flags, so the next
				// countdown starts again from 3.
				if( iCountdown == 0 ) {
					playerOne.bRaceStart = true;
					playerTwo.bRaceStart = true;
					bCountdownActive = false;
					bInitCountdown = false;
					iCountdown = 3;
					titleScreen.bStart = false;
				}
			}
		}

		/// <summary>
		/// Update resets iCountdown and clears bCountdownActive in the frame it reaches 0, so this
		/// only ever draws 3, 2 or 1.
		/// </summary>
		public void DrawCountdown( SpriteBatch spriteBatch ) {
			if( bCountdownActive ) {
				spriteBatch.DrawString( gameFont, iCountdown + "", new Vector2( 310, 220 ), Color.Red );
			}
		}

		private void DrawHud( SpriteBatch spriteBatch ) {
			// Laps are shown out of 3, while CatchWinner ends the race when a lap counter reaches
			// 4.
			spriteBatch.DrawString( hudFont, "LAP " + playerOne.iCurrentLap + "/3", new Vector2( 40, 5 ), Color.Red );
			spriteBatch.DrawString( hudFont, "Score: " + playerOne.iScore, new Vector2( 120, 5 ), Color.Red );

			spriteBatch.DrawString( hudFont, "LAP " + playerTwo.iCurrentLap + "/3", new Vector2( 410, 5 ), Color.Blue );
			spriteBatch.DrawString( hudFont, "Score: " + playerTwo.iScore, new Vector2( 500, 5 ), Color.Blue );
		}

		/// <summary>
		/// Player one's test comes first, so if both win conditions hold in one frame, player one
		/// gets the point. Setting bPause at once means the score rises only once per race.
		/// </summary>
		private void CatchWinner() {
			if( !bPause ) {
				if( playerOne.iCurrentLap == 4 || playerTwo.bIsDead ) { // playerOne is the Winner
					playerOne.iScore++;
					playerOne.bRaceStart = false;
					playerTwo.bRaceStart = false;
					bPause = true;

					// bPlayGameOver is true while the sound is still owed. It is cleared after
					// one play and set again on restart.
					if( bPlayGameOver ) {
						sfxGameOver.Play( 1.0f, 0.0f, 0.0f );
						bPlayGameOver = false;
					}
				}
				else if( playerTwo.iCurrentLap == 4 || playerOne.bIsDead ) { // playerTwo is the Winner
					playerTwo.iScore++;
					playerOne.bRaceStart = false;
					playerTwo.bRaceStart = false;
					bPause = true;

					if( bPlayGameOver ) {
						sfxGameOver.Play();
						bPlayGameOver = false;
					}
				}
			}
			else {
				// Restart puts both cars at the same X, 20 pixels apart in Y, stopped, at rotation
				// π/2, on lap 1 with no checkpoints passed. It also re-arms the track's explosion
				// flags and the game-over sound. Scores are kept, so they add up across races.
				keyState = Keyboard.GetState();
				if( keyState.IsKeyDown( Keys.Enter ) ) {
					playerOne.Position.X = 280;
					playerOne.Position.Y = 405;
					playerTwo.Position.X = 280;
					playerTwo.Position.Y = 425;
					playerOne.CarSpeed = 0.0;
					playerTwo.CarSpeed = 0.0;
					playerOne.InitializeAnimation();
					playerTwo.InitializeAnimation();
					playerOne.bIsDead = false;
					playerTwo.bIsDead = false;
					playerOne.CarRotation = (float) Math.PI / 2;
					playerTwo.CarRotation = (float) Math.PI / 2;
					playerOne.iCurrentLap = 1;
					playerTwo.iCurrentLap = 1;
					playerOne.bPassedCheckOne = false;
					playerOne.bPassedCheckTwo = false;
					playerTwo.bPassedCheckOne = false;
					playerTwo.bPassedCheckTwo = false;
					trackOne.bPlayExplosionOne = true;
					trackOne.bPlayExplosionTwo = true;
					bCountdownActive = true;
					bPlayGameOver = true;
					titleScreen.bStart = true;
					bPause = false;
				}
			}
		}

		private void DrawGameOver( SpriteBatch spriteBatch ) {
			// Shown for the whole pause, from a race's end until Enter is pressed.
			if( bPause ) {
				spriteBatch.DrawString( gameFont, "GAME OVER", new Vector2( 170, 220 ), Color.Red );
			}
		}
	}
}
