/*
 * Runs xUnit checks of the racing game by driving one shared Game1 directly, outside its normal
 * loop. Every test body goes through Run, which queues it onto a single background thread, so
 * creating the game, setting up its device and running all test code happen on that same thread,
 * one test at a time. Private fields and methods are read, written and called by name through
 * reflection. Each test sets positions, flags or times, calls the game's update methods with
 * hand-made GameTime values, and then checks the resulting state.
 */
using System;
using System.Collections.Concurrent;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Threading;
using Microsoft.Xna.Framework;
using Xunit;

namespace RetroRacer.Tests
{
    /// <summary>
    /// One Game1 for the whole run (MonoGame allows one), on one thread that owns its graphics
    /// device; each test gets it initialized anew, its content loaded, before any update.
    /// </summary>
    public class GameTests
    {
        /// <summary>
        /// Queue of work for the game thread: Run adds to it, and the thread started in the static
        /// constructor takes items out in order.
        /// </summary>
        static readonly BlockingCollection<Action> work = new BlockingCollection<Action>();
        static Game1 game;

        static GameTests()
        {
            // The thread is a background thread, so its endless loop does not keep the test
            // process alive after the run.
            new Thread(() => { foreach (Action action in work.GetConsumingEnumerable()) action(); }) { IsBackground = true }.Start();
        }

        static void Run(Action<Game1> test)
        {
            // Set on the game thread and read only after done is signalled.
            ExceptionDispatchInfo error = null;
            ManualResetEventSlim done = new ManualResetEventSlim();
            work.Add(() =>
            {
                try
                {
                    // Game1 is built once and run for one frame so MonoGame sets it up; every
                    // later test reuses it.
                    if (game == null)
                    {
                        game = new Game1();
                        game.RunOneFrame();
                    }
                    // Initialize is not public on Game, so it is called by name.
                    Call(game, "Initialize");
                    test(game);
                }
                catch (Exception e) { error = ExceptionDispatchInfo.Capture(e); }
                // Reached whether or not the test threw, so the waiting caller is always released.
                done.Set();
            });
            done.Wait();
            // Rethrows on the caller's thread with the original stack trace, so xUnit reports the
            // failure against the right test.
            error?.Throw();
        }

        const BindingFlags All = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance;
        /// <summary>
        /// A wrong name makes GetField return null, and the call then throws, which fails the test.
        /// </summary>
        static object Get(object o, string name) => o.GetType().GetField(name, All).GetValue(o);
        static void Set(object o, string name, object value) => o.GetType().GetField(name, All).SetValue(o, value);
        static object Call(object o, string name) => o.GetType().GetMethod(name, All).Invoke(o, null);
        /// <summary>
        /// Pairs each car with the track method meant for it, so the hit map and lap tests run the
        /// same checks for both players.
        /// </summary>
        static (Func<Player, Player>, Player)[] EachCarWithItsTrackUpdate(Game1 g)
        {
            Track track = (Track)Get(g, "trackOne");
            return new (Func<Player, Player>, Player)[] { (track.UpdatePlayerOne, (Player)Get(g, "playerOne")), (track.UpdatePlayerTwo, (Player)Get(g, "playerTwo")) };
        }
        /// <summary>
        /// The first argument is the total game time; the elapsed time per call is always 101 ms,
        /// so an Animation whose frame time is under 101 ms moves on one frame per Update.
        /// </summary>
        static GameTime At(double ms) => new GameTime(TimeSpan.FromMilliseconds(ms), TimeSpan.FromMilliseconds(101));

        [Fact]
        public void StartLoadsContentAndShowsTitleWithCarsOnTheStartLine()
        {
            Run(g =>
            {
                foreach (string name in new[] { "gameFont", "hudFont", "sfxGameOver" }) Assert.NotNull(Get(g, name));
                Assert.NotNull(Get(Get(g, "trackOne"), "TrackOneHitMap"));
                Assert.True(((Titlescreen)Get(g, "titleScreen")).bVisible);
                Player one = (Player)Get(g, "playerOne"), two = (Player)Get(g, "playerTwo");
                Assert.Equal(new Vector2(280, 405), one.Position);
                Assert.Equal(new Vector2(280, 425), two.Position);
                Assert.Equal(MathHelper.PiOver2, one.CarRotation);
                Assert.Equal(MathHelper.PiOver2, two.CarRotation);
            });
        }

        [Fact]
        public void TitlePromptChangesColourAfterHalfASecond()
        {
            Run(g =>
            {
                Titlescreen title = (Titlescreen)Get(g, "titleScreen");
                // At 500 ms the prompt is still white. Each further step of 501 ms moves it on one
                // colour, and after green it returns to white.
                title.Update(At(500));
                Assert.Equal(Color.White, Get(title, "EnterColor"));
                double ms = 500;
                foreach (Color expected in new[] { Color.Red, Color.Blue, Color.Yellow, Color.Green, Color.White })
                {
                    title.Update(At(ms += 501));
                    Assert.Equal(expected, Get(title, "EnterColor"));
                }
            });
        }

        [Fact]
        public void CountdownCountsThreeTwoOneThenStartsTheRace()
        {
            Run(g =>
            {
                Titlescreen title = (Titlescreen)Get(g, "titleScreen");
                title.bStart = true;
                Set(g, "bCountdownActive", true);
                // The first call at 10000 ms starts the count. Exactly 1000 ms later it still
                // shows 3, and one millisecond more drops it to 2, so each step needs more than a
                // second.
                g.CountDownUpdate(At(10000));
                g.CountDownUpdate(At(11000));
                Assert.Equal(3, Get(g, "iCountdown"));
                g.CountDownUpdate(At(11001));
                Assert.Equal(2, Get(g, "iCountdown"));
                g.CountDownUpdate(At(12002));
                Assert.Equal(1, Get(g, "iCountdown"));
                Assert.False(((Player)Get(g, "playerOne")).bRaceStart);
                // The step after 1 starts both cars, ends the countdown, sets it back to 3 and
                // clears the title's start flag.
                g.CountDownUpdate(At(13003));
                Assert.True(((Player)Get(g, "playerOne")).bRaceStart);
                Assert.True(((Player)Get(g, "playerTwo")).bRaceStart);
                Assert.False((bool)Get(g, "bCountdownActive"));
                Assert.Equal(3, Get(g, "iCountdown"));
                Assert.False(title.bStart);
            });
        }

        [Fact]
        public void DrivingMovesAlongRotationInsideTheScreenAndNotWhenDead()
        {
            Run(g =>
            {
                Player car = (Player)Get(g, "playerOne");
                car.CarSpeed = 3;
                // Rotation PiOver2 moves the car along +x: speed 3 takes (280, 405) to (283, 405),
                // and the bounce box is 8 by 8, centred on the new position at (283 - 4, 405 - 4).
                car.Update(At(0));
                Assert.Equal(new Vector2(283, 405), car.Position);
                Assert.Equal(new Rectangle(279, 401, 8, 8), car.bounceBox);

                car.Position = new Vector2(634, 2);
                // 634 + 3 would pass 635, and y 2 lies above 5, so both are held at those screen
                // limits.
                car.Update(At(0));
                Assert.Equal(new Vector2(635, 5), car.Position);

                car.Position = new Vector2(300, 300);
                car.bIsDead = true;
                // A dead car keeps its place even though it still has speed.
                car.Update(At(0));
                Assert.Equal(new Vector2(300, 300), car.Position);
            });
        }

        [Fact]
        public void HitMapSetsRoadAndDirtSpeedAndBlueKills()
        {
            Run(g =>
            {
                foreach ((Func<Player, Player> update, Player car) in EachCarWithItsTrackUpdate(g))
                {
                    // (10, 10) is dirt with top speed 1, the start line at (280, 405) is road with
                    // top speed 3, and (300, 200) kills the car.
                    car.Position = new Vector2(10, 10);
                    update(car);
                    Assert.Equal(1, car.CarMaxSpeed);
                    Assert.True(car.bIsOnDirt);
                    car.Position = new Vector2(280, 405);
                    update(car);
                    Assert.Equal(3, car.CarMaxSpeed);
                    Assert.False(car.bIsOnDirt);
                    Assert.False(car.bIsDead);
                    car.Position = new Vector2(300, 200);
                    update(car);
                    Assert.True(car.bIsDead);
                }
            });
        }

        [Fact]
        public void LapCountsOnlyAfterBothCheckpointsInOrder()
        {
            Run(g =>
            {
                Vector2 checkOne = new Vector2(580, 127), checkTwo = new Vector2(80, 167), finish = new Vector2(301, 420);
                foreach ((Func<Player, Player> update, Player car) in EachCarWithItsTrackUpdate(g))
                {
                    // Reaching the finish first, and again after passing only check two, adds no
                    // lap; passing check one and then check two arms the next lap.
                    foreach (Vector2 spot in new[] { finish, checkTwo, finish, checkOne, checkTwo })
                    {
                        car.Position = spot;
                        update(car);
                    }
                    Assert.Equal(1, car.iCurrentLap);
                    Assert.True(car.bPassedCheckTwo);
                    car.Position = finish;
                    update(car);
                    // Crossing the finish with both checkpoints passed adds the lap and clears
                    // both flags for the next one.
                    Assert.Equal(2, car.iCurrentLap);
                    Assert.False(car.bPassedCheckOne);
                    Assert.False(car.bPassedCheckTwo);
                }
            });
        }

        [Fact]
        public void OverlappingCarsBounceApartUntilTheySeparate()
        {
            Run(g =>
            {
                // Side by side the horizontal push is the larger one, one above the other the vertical.
                Assert.Equal(new Vector2(2 / 3f, 1 - 2 / 3f), g.CollisionVectorToOne(new Vector2(4, 2)));
                Assert.Equal(new Vector2(0, 1), g.CollisionVectorToOne(new Vector2(0, 5)));
                Assert.Equal(new Vector2(1, 0.5f), g.CollisionVectorToOne(new Vector2(2, 2)));

                Player one = (Player)Get(g, "playerOne"), two = (Player)Get(g, "playerTwo");
                one.Position = new Vector2(100, 100);
                two.Position = new Vector2(104, 102);
                // The updates come first so that the bounce boxes match the new positions before
                // collision detection runs.
                one.Update(At(0));
                two.Update(At(0));
                g.CarCollisionDetection();
                Assert.True(one.bIsBouncing && two.bIsBouncing);
                // The offset from one to two is (4, 2): two's vector equals CollisionVectorToOne
                // of that offset, and one's vector is its negation.
                Assert.Equal(new Vector2(-2 / 3f, -(1 - 2 / 3f)), one.bounceVector);
                Assert.Equal(new Vector2(2 / 3f, 1 - 2 / 3f), two.bounceVector);

                two.Position = new Vector2(200, 200);
                two.Update(At(0));
                g.CarCollisionDetection();
                // Once the cars are far apart, a single check clears the bounce on both of them.
                Assert.False(one.bIsBouncing || two.bIsBouncing);
            });
        }

        [Fact]
        public void RaceEndScoresTheWinnerOnceAndPauses()
        {
            Run(g =>
            {
                Player one = (Player)Get(g, "playerOne"), two = (Player)Get(g, "playerTwo");
                one.bRaceStart = two.bRaceStart = true;
                one.iCurrentLap = 4;
                // The second call must not score again: reaching lap 4 gives player one a single
                // point, stops both cars and pauses the game.
                Call(g, "CatchWinner");
                Call(g, "CatchWinner");
                Assert.Equal(1, one.iScore);
                Assert.Equal(0, two.iScore);
                Assert.False(one.bRaceStart || two.bRaceStart);
                Assert.True((bool)Get(g, "bPause"));

                Call(g, "Initialize");
                two = (Player)Get(g, "playerTwo");
                ((Player)Get(g, "playerOne")).bIsDead = true;
                // After a reset, a dead player one hands the race to player two, who then scores.
                Call(g, "CatchWinner");
                Assert.Equal(1, two.iScore);
            });
        }

        [Fact]
        public void LoopingStripStartsOverAndExplosionPlaysOnce()
        {
            Run(g =>
            {
                Player car = (Player)Get(g, "playerOne");
                Animation.Animation strip = (Animation.Animation)Get(car, "CarAnimation");
                // The car strip goes to frame 1, returns to 0 on the next call and stays active,
                // as a looping two-frame strip does.
                strip.Update(At(0));
                Assert.Equal(1, Get(strip, "iCurrentFrame"));
                strip.Update(At(0));
                Assert.Equal(0, Get(strip, "iCurrentFrame"));
                Assert.True((bool)Get(strip, "bActive"));

                // Five updates leave the explosion running and the sixth ends it, as a strip that
                // plays only once stops after its last frame.
                for (int i = 0; i < 5; i++) car.ExplosionAnimation.Update(At(0));
                Assert.True((bool)Get(car.ExplosionAnimation, "bActive"));
                car.ExplosionAnimation.Update(At(0));
                Assert.False((bool)Get(car.ExplosionAnimation, "bActive"));
            });
        }
    }
}
