using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Threading;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Xunit;

namespace EgyptianDreams.Tests
{
    // Tests that start a Game: one at a time ([Collection("Game")]), all on one thread (MonoGame's UI thread).
    [CollectionDefinition("Game", DisableParallelization = true)]
    public class GameCollection { }

    public static class GameThread
    {
        /// <summary>
        /// One consumer thread for the whole process, so every queued action runs on the same
        /// thread.
        /// </summary>
        static readonly BlockingCollection<Action> queue = new BlockingCollection<Action>();

        static GameThread()
        {
            // A background thread, so the test host can exit while it waits on the queue.
            new Thread(() => { foreach (Action a in queue.GetConsumingEnumerable()) a(); }) { IsBackground = true }.Start();
        }

        public static void Run(Action action)
        {
            ExceptionDispatchInfo error = null;
            using (var done = new ManualResetEventSlim())
            {
                // done is set after the catch, so Wait returns even when the action throws.
                queue.Add(() => { try { action(); } catch (Exception e) { error = ExceptionDispatchInfo.Capture(e); } done.Set(); });
                // Blocks the caller. Calling Run from inside a queued action would wait on itself.
                done.Wait();
            }
            // Rethrown on the calling thread with the original stack, so the test fails with the
            // real error.
            error?.Throw();
        }

        // RunOneFrame, after the work other threads left for the UI thread (textures a loading thread creates); Game.Run does this itself.
        public static void Frame(Game game)
        {
            // Reflection on MonoGame's internal Threading.Run, which runs the work queued for the
            // UI thread.
            typeof(Game).Assembly.GetType("Microsoft.Xna.Framework.Threading").GetMethod("Run", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, null);
            game.RunOneFrame();
        }

        // Disposes the game and drops the GL contexts MonoGame keeps for deletion, so the next game can start.
        public static void Dispose(Game game)
        {
            game.Dispose();
            var contexts = (IList)typeof(GraphicsDevice).GetField("_disposeContexts", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            lock (contexts) contexts.Clear();
        }
    }
}
