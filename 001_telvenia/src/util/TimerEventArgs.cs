/*
 * Carries the figures of one TickTimer event in thousandths of a second (elapsed, remaining and
 * total) together with the run state. An unbounded run passes zero for remaining and total.
 */
using System;

namespace telvenia.util {
    /// <summary>
    /// 计时器事件
    /// </summary>
    public class TimerEventArgs : EventArgs {
        /// <summary>
        /// 已消耗时间数,千分之一秒
        /// </summary>
        public int ElapsedTicks { get; private set; }
        /// <summary>
        /// 剩余时间数,千分之一秒
        /// </summary>
        public int RestTicks { get; private set; }
        /// <summary>
        /// 总计时间数，千分之一秒
        /// </summary>
        public int TotalTicks { get; private set; }
        /// <summary>
        /// 计时器状态
        /// </summary>
        public TimerRunState RunState { get; private set; }

        //构造
        internal TimerEventArgs(int _elapsedTicks, int _restTicks, int _totalTicks, TimerRunState _state) {
            ElapsedTicks = _elapsedTicks;
            RestTicks = _restTicks;
            TotalTicks = _totalTicks;
            RunState = _state;
        }//func-end
        //update properties
        internal void UpdateVal(int _elapsedTicks, int _restTicks, int _totalTicks, TimerRunState _state) {
            // Lets an existing instance be refilled with new figures instead of creating another.
            // The setters are private, so values change only here and in the constructor.
            ElapsedTicks = _elapsedTicks;
            RestTicks = _restTicks;
            TotalTicks = _totalTicks;
            RunState = _state;
        }//func-end
    }//cls-end
}
