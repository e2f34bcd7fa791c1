/*
 * Counts elapsed milliseconds on a background thread and raises Elapsed each time another whole
 * Interval has passed, either without end or as a countdown to a given total. The public control
 * methods only change the shared run state. The worker loop polls that state every 50 ms, or 100
 * ms while paused, and reacts to Paused, Reset and Stopped. It raises one event on pause and a
 * final one on stop, then returns the state to None so the timer can be started again. Events run
 * on the worker thread or, when InvokeUI is set and a live window exists, are queued onto that
 * window's UI thread.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Threading;
using System.Windows.Forms;
using telvenia.collections;
using telvenia.collections.concurrent;

namespace telvenia.util {
    /// <summary>
    /// 滴答计时器，
    /// </summary>
    public class TickTimer {

        //引用的窗体
        private Control m_owner;
        //运行状态
        private AsyncValue<TimerRunState> m_runState;

        //计时器启动事件
        public event ElapsedEventHandler Elapsed;


        //公有构造函数
        public TickTimer() {
            // The state starts at None, the only state from which Start and StartCountingDown
            // launch a worker.
            m_runState = new AsyncValue<TimerRunState>(TimerRunState.None);
            //默认1秒
            this.Interval = 1000;
            //默认无引用的界面，就不存在UI跨线程执行操作
            this.InvokeUI = false;
        }
        //有引用界面
        public TickTimer(Control _owner)
            : this() {
            m_owner = _owner;
            //开启跨线程操作支持
            this.InvokeUI = true;
        }
        //释放计时器
        public void Dispose() {
            this.Elapsed = null;
            m_owner = null;
            // A running worker that sees Stopped still reaches its final OnElapse, which then
            // finds no handlers because Elapsed was cleared above.
            m_runState.SetWithNotEqual(TimerRunState.Stopped, TimerRunState.None);
        }

        /// <summary>
        /// 间隔
        /// </summary>
        [Browsable(true), DefaultValue(1000)]
        public int Interval { get; set; }

        /// <summary>
        /// 运行状态
        /// </summary>
        [Browsable(false), DefaultValue(0)]
        public TimerRunState RunState { get { return m_runState.Get(); } }

        /// <summary>
        /// 跨线程执行
        /// </summary>
        [Browsable(true), DefaultValue(false)]
        public bool InvokeUI { get; set; }
        //线程锁定对象
        private object m_lockObj = new Object();
        //重设计时器
        public void ResetTimer() {
            m_runState.SetWithEqual(TimerRunState.Reset, TimerRunState.Running);
        }//func-end
        //开始计时
        public void Start() {
            // Only an idle timer starts. While a worker is running, paused or still finishing
            // after Stop, the call does nothing.
            if (!m_runState.Check(TimerRunState.None)) { return; }
            m_runState.Set(TimerRunState.Running);
            //启动线程
            Thread thd = new Thread(new ThreadStart(this.RunUnbounded));
            // A background thread does not keep the process alive once the foreground threads end.
            thd.IsBackground = true;
            thd.Start();
        }//func-end
        //开始倒计时
        public void StartCountingDown(int _millseconds) {
            if (!m_runState.Check(TimerRunState.None)) { return; }
            // A zero or negative total falls back to counting without a bound.
            if (_millseconds <= 0) { Start(); return; }
            m_runState.Set(TimerRunState.Running);
            //启动线程
            Thread thd = new Thread(new ThreadStart(() => { RunCountingDown(_millseconds); }));
            thd.IsBackground = true;
            thd.Start();
        }//func-end
        //暂停计时
        public void Pause() {
            m_runState.SetWithEqual(TimerRunState.Paused, TimerRunState.Running);
        }//func-end
        //继续计时
        public void Continue() {
            m_runState.SetWithEqual(TimerRunState.Running, TimerRunState.Paused);
        }//func-end
        //停止计时
        public void Stop() {
            // Stop affects only a running or paused timer. The worker notices on its next poll, so
            // the final event arrives after up to one sleep.
            if (m_runState.Check(TimerRunState.Running) || m_runState.Check(TimerRunState.Paused)) {
                m_runState.Set(TimerRunState.Stopped);
            }
        }//func-end
        //触发事件，需要详述已消耗的时间数
        protected void OnElapse(int _elapsedTicks, int _restTicks, int _totalTicks, TimerRunState _state) {
            // Dispose may clear the event on another thread, so the handlers are read once.
            ElapsedEventHandler _elapsed = Elapsed;
            if (_elapsed == null) { return; }
            TimerEventArgs _arg = new TimerEventArgs(_elapsedTicks, _restTicks, _totalTicks, _state);
            // With InvokeUI, a process without a main window handle, such as a console, calls
            // handlers directly. Otherwise the owner control, or the first created open form, is
            // used to marshal the call.
            if (this.InvokeUI) {
                //控制台模式不跨线程执行
                if (Process.GetCurrentProcess().MainWindowHandle.ToInt32() == 0) {
                    _elapsed(this, _arg);
                } else {
                    Control uiControl;
                    if (m_owner != null) {
                        uiControl = m_owner;
                    } else {
                        uiControl = GetCreatedForm();
                    }
                    // If no usable control exists, handlers run directly on the worker thread.
                    if (uiControl == null || !uiControl.Created || uiControl.IsDisposed || uiControl.Disposing) {
                        _elapsed(this, _arg); return;
                    } else {
                        try {
                            // BeginInvoke queues the call and returns at once, so the worker does
                            // not wait for handlers; if queuing throws, that event is dropped.
                            uiControl.BeginInvoke(new System.Action(() => {
                                // A Dispose while this call was queued has cleared the event.
                                ElapsedEventHandler _queued = Elapsed;
                                if (_queued != null) { _queued(this, _arg); }
                            }));
                        } catch {
                        }
                    }
                    uiControl = null;
                }//cont-end
            } else {
                _elapsed(this, _arg);
            }
        }//func-end
        //获取一个已经创建的窗体
        private Control GetCreatedForm() {
            // Returns the first open form that has been created and is not disposed or being
            // disposed, or null when there is none.
            FormCollection openForms = System.Windows.Forms.Application.OpenForms;
            if (openForms == null || openForms.Count == 0) { return null; }
            Control control;
            foreach (object form in openForms) {
                if (form is Control) {
                    control = (Control)form;
                    if (control.Created && !control.IsDisposed && !control.Disposing) {
                        return control;
                    }
                }
            }
            return null;
        }//func-end
        //无界限，不停的计时
        private void RunUnbounded() {
            // stepStart marks the start of the current step; each pass adds the ticks since then
            // to _total and restarts the step.
            int stepStart = System.Environment.TickCount;
            int stepTicks = 0;
            int _total = 0;
            //计算当前的_timeElapsedSeconds对应了第几次触发
            int _intervalsPassed = 0;
            //上一次触发, _totals/Interval
            int _intervalsFired = 0;
            //暂停事件触发标志
            bool pauseEventTriggered = false;

            while (true) {
                //停止状态，触发停止事件
                if (m_runState.Check(TimerRunState.Stopped)) {
                    OnElapse(_total, 0, 0, m_runState.Get());
                    break;
                }

                //暂停状态
                if (m_runState.Check(TimerRunState.Paused)) {
                    if (!pauseEventTriggered) {
                        OnElapse(_total, 0, 0, m_runState.Get());
                        pauseEventTriggered = true;
                    }
                    Thread.Sleep(100);
                    // Restarting the step while paused keeps paused time out of _total.
                    stepStart = System.Environment.TickCount;
                    continue;
                }//func-end

                //状态切换触发标志正常
                if (pauseEventTriggered) {
                    pauseEventTriggered = false;
                }

                //重设计时器
                if (m_runState.Check(TimerRunState.Reset)) {
                    // Reset clears the count and the firing history and puts the state back to
                    // Running, so the next interval is measured from zero.
                    _intervalsFired = 0; _total = 0; m_runState.Set(TimerRunState.Running);
                }//cnt-end

                //计算实际消耗时间
                stepTicks = TimeAssist.GetElapseTicks(stepStart);
                stepStart = System.Environment.TickCount;
                _total += stepTicks;//按照毫秒块计时

                //启动触发事件
                if (Interval > 0) {
                    //当前计时和间隔满足触发
                    _intervalsPassed = _total / this.Interval;
                    // An event fires only when the whole-interval count grows. E.g. with Interval
                    // 1000, a _total of 950 fires nothing and 1010 fires once; a jump from 950 to
                    // 2100 gives a count of 2 and still fires only once.
                    if (_intervalsPassed > _intervalsFired) {
                        _intervalsFired = _intervalsPassed;
                        OnElapse(_total, 0, 0, m_runState.Get());
                    }
                }//cnt-end

                //每50毫秒检测一次,以免低配置引起错误
                Thread.Sleep(50);
            }//loop-end
            // Returning to None after the loop lets Start launch a new worker.
            m_runState.Set(TimerRunState.None);
        }//func-end
        //有界限，倒计时
        private void RunCountingDown(int _totalMillseconds) {
            int stepStart = System.Environment.TickCount;
            int stepTicks = 0;
            int _elapsed = 0;
            //计算当前的_timeElapsedSeconds对应了第几次触发
            int _intervalsPassed = 0;
            //上一次触发, _totals/Interval
            int _intervalsFired = 0;
            //暂停事件触发标志
            bool pauseEventTriggered = false;

            // The loop ends either when the elapsed time reaches the total or on Stop; a paused
            // timer never reaches the total.
            while (true) {
                //条件是否成立
                if (_elapsed >= _totalMillseconds) { break; }
                //停止状态，触发停止事件
                if (m_runState.Check(TimerRunState.Stopped)) {
                    OnElapse(_elapsed, _totalMillseconds - _elapsed, _totalMillseconds, m_runState.Get());
                    break;
                }

                //暂停状态
                if (m_runState.Check(TimerRunState.Paused)) {
                    if (!pauseEventTriggered) {
                        OnElapse(_elapsed, _totalMillseconds - _elapsed, _totalMillseconds, m_runState.Get());
                        pauseEventTriggered = true;
                    }
                    Thread.Sleep(100);
                    stepStart = System.Environment.TickCount;
                    continue;
                }

                //状态切换触发标志正常
                if (pauseEventTriggered) {
                    pauseEventTriggered = false;
                }//func-end

                //重设计时器
                if (m_runState.Check(TimerRunState.Reset)) {
                    // Reset restarts the countdown from the full total.
                    _elapsed = 0; _intervalsFired = 0; m_runState.Set(TimerRunState.Running);
                }//cnt-end

                //计算实际消耗时间
                stepTicks = TimeAssist.GetElapseTicks(stepStart);
                stepStart = System.Environment.TickCount;
                _elapsed += stepTicks;//按照毫秒块计时

                //启动触发事件
                if (Interval > 0) {
                    //当前计时和间隔满足触发
                    _intervalsPassed = _elapsed / this.Interval;
                    if (_intervalsPassed > _intervalsFired) {
                        _intervalsFired = _intervalsPassed;
                        OnElapse(_elapsed, _totalMillseconds - _elapsed, _totalMillseconds, m_runState.Get());
                    }
                }//cnt-end

                //每50毫秒检测一次,以免低配置引起错误
                Thread.Sleep(50);
            }//loop-end
            // After the total is reached the state is still Running, so one final event reports
            // Stopped with nothing remaining. A Stop has already raised its own event inside the
            // loop and left the state no longer Running, so that event is not repeated.
            if (m_runState.Check(TimerRunState.Running)) {
                OnElapse(_elapsed, 0, _totalMillseconds, TimerRunState.Stopped);
            }
            m_runState.Set(TimerRunState.None);
        }//func-end

    }//cls-end
}
