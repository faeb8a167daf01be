// Stand-in for RAGE Plugin Hook's ped tasks (not the real SDK). A ped has one primary task and one
// secondary (upper-body) animation; World.Tick moves both on by one frame of game time.
using System;

namespace Rage
{
    public sealed class Task
    {
        private readonly Func<float, bool> _step;

        internal Task(Func<float, bool> step)
        {
            _step = step;
        }

        internal bool IsDone { get; private set; }

        internal void End()
        {
            IsDone = true;
        }

        /// <summary>
        /// One frame of the task; true once it has ended.
        /// </summary>
        internal bool Step(float seconds)
        {
            return IsDone || (IsDone = _step(seconds));
        }

        public void WaitForCompletion()
        {
            WaitForCompletion(-1);
        }

        /// <summary>
        /// Waits for the end of the task, or for the timeout in game milliseconds (negative: none).
        /// </summary>
        public void WaitForCompletion(int timeout)
        {
            long end = Game.Time + timeout;
            while (!IsDone && (timeout < 0 || Game.Time < end))
                GameFiber.Yield();
        }
    }

    public sealed class TaskInvoker
    {
        private const float WalkSpeed = 2f;
        private const int AnimationMs = 1000;
        private readonly Ped _ped;
        private Task _primary;
        private Task _secondary;

        internal TaskInvoker(Ped ped)
        {
            _ped = ped;
        }

        /// <summary>
        /// Walks to the point at the given speed, after getting out of a vehicle, then turns to the heading.
        /// </summary>
        public Task FollowNavigationMeshToPosition(Vector3 position, float heading, float speed)
        {
            return Give(seconds =>
            {
                _ped.LeaveVehicle();
                if (!_ped.WalkTo(position, speed, seconds, 0f)) return false;
                _ped.Heading = heading;
                return true;
            });
        }

        /// <summary>
        /// Walks up to the vehicle and takes the seat.
        /// </summary>
        public Task EnterVehicle(Vehicle vehicle, int seatIndex)
        {
            return Give(seconds =>
            {
                if (!vehicle.Exists() || _ped.IsInVehicle(vehicle, false)) return true;
                if (!_ped.WalkTo(vehicle.Position, WalkSpeed, seconds, 2f)) return false;
                _ped.WarpIntoVehicle(vehicle, seatIndex);
                return true;
            });
        }

        public Task AchieveHeading(float heading)
        {
            return Give(seconds =>
            {
                _ped.Heading = heading;
                return true;
            });
        }

        /// <summary>
        /// Stands for the duration in milliseconds; a negative one never ends.
        /// </summary>
        public Task StandStill(int duration)
        {
            long end = Game.Time + duration;
            return Give(seconds => duration >= 0 && Game.Time >= end);
        }

        /// <summary>
        /// A looped animation plays until it is cleared; any other ends after a short while.
        /// </summary>
        public Task PlayAnimation(string animationDictionary, string animationName, float blendInSpeed, AnimationFlags flags)
        {
            long end = Game.Time + AnimationMs;
            var task = new Task(seconds => (flags & AnimationFlags.Loop) == 0 && Game.Time >= end);
            if ((flags & AnimationFlags.SecondaryTask) == 0)
                return Give(task);
            _secondary?.End();
            return _secondary = task;
        }

        public void Clear()
        {
            ClearSecondary();
            _primary?.End();
            _primary = null;
        }

        public void ClearSecondary()
        {
            _secondary?.End();
            _secondary = null;
        }

        internal Task Give(Func<float, bool> step)
        {
            return Give(new Task(step));
        }

        private Task Give(Task task)
        {
            _primary?.End();
            return _primary = task;
        }

        internal void Tick(float seconds)
        {
            _ped.Speed = 0f;
            if (_primary != null && _primary.Step(seconds)) _primary = null;
            if (_secondary != null && _secondary.Step(seconds)) _secondary = null;
        }
    }
}
