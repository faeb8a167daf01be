// Stand-in for RAGE Plugin Hook's GameFiber (not the real SDK). Fibers are cooperative: each runs
// on a thread of its own, but only one runs at a time, from the frame it is due in until it
// yields. Sleep counts game time, so long sleeps pass as quickly as the host steps frames.
using System;
using System.Collections.Generic;
using System.Threading;

namespace Rage
{
    public sealed class GameFiber
    {
        private static readonly List<GameFiber> Fibers = new List<GameFiber>();
        private static readonly SemaphoreSlim HostTurn = new SemaphoreSlim(0);
        [ThreadStatic] private static GameFiber _current;

        private readonly ThreadStart _start;
        private readonly SemaphoreSlim _turn = new SemaphoreSlim(0);
        private Thread _thread;
        private long _wakeAt;
        private bool _aborted;
        private bool _finished;

        private GameFiber(ThreadStart start)
        {
            _start = start;
        }

        /// <summary>
        /// The fiber first runs in the frame being stepped, or in the next one.
        /// </summary>
        public static GameFiber StartNew(ThreadStart start, string name = null)
        {
            var fiber = new GameFiber(start);
            Fibers.Add(fiber);
            return fiber;
        }

        public static void Yield()
        {
            Sleep(0);
        }

        /// <summary>
        /// Gives the turn back to the host until the game time has moved on by the duration, or
        /// to the next frame.
        /// </summary>
        public static void Sleep(int duration)
        {
            GameFiber fiber = _current;
            if (fiber == null) throw new InvalidOperationException("GameFiber.Sleep and Yield run only inside a fiber");
            fiber._wakeAt = Game.Time + duration;
            HostTurn.Release();
            fiber._turn.Wait();
            // An unloaded plugin's fiber ends here; its catch blocks cannot keep it going.
            if (fiber._aborted) Thread.CurrentThread.Abort();
        }

        /// <summary>
        /// Runs every fiber that is due in this frame, one at a time, each until it yields or ends.
        /// </summary>
        internal static void RunDue()
        {
            for (int i = 0; i < Fibers.Count; i++)
            {
                GameFiber fiber = Fibers[i];
                if (fiber._aborted || fiber._wakeAt <= Game.Time)
                    fiber.Resume();
            }
            Fibers.RemoveAll(f => f._finished);
        }

        internal static void AbortAll()
        {
            foreach (GameFiber fiber in Fibers)
                fiber._aborted = true;
        }

        private void Resume()
        {
            if (_thread == null)
            {
                if (_aborted)
                {
                    _finished = true;
                    return;
                }
                _thread = new Thread(Run) { IsBackground = true };
                _thread.Start();
            }
            else
            {
                _turn.Release();
            }
            HostTurn.Wait();
        }

        private void Run()
        {
            _current = this;
            try
            {
                _start();
            }
            catch (ThreadAbortException)
            {
                Thread.ResetAbort();
            }
            catch (Exception e)
            {
                Host.Crash(e);
            }
            _finished = true;
            HostTurn.Release();
        }
    }
}
