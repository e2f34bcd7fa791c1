using System;
using System.Linq;
using System.Diagnostics;
using System.Threading;
using System.ComponentModel;
using telvenia.collections.concurrent;

namespace telvenia.util {
    /// <summary>
    /// 计时器
    /// </summary>
    public class TimerOnce : IDisposable {
        //当前进程对象
        private Process m_process;
        //定时执行器
        private BackgroundWorker m_worker;
        //计时器状态
        private AsyncState m_state;
        //间隔时间，毫秒计时
        private int m_interval;
        //本次计时的等待时间，毫秒计时
        private int m_delay;

        //计时器触发事件
        public event EventHandler Elapsed;
        //计时器结束事件
        public event EventHandler TimerAborted;

        //线程锁定
        private object m_lockobj = new object();

        //构造
        public TimerOnce() {
            // Default delay of one second; Interval ignores values of zero or below.
            m_interval = 1000;
            m_state = new AsyncState();
            //初始化任务
            m_worker = new BackgroundWorker();
            m_worker.DoWork += new DoWorkEventHandler(worker_DoWork);
            m_worker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(worker_RunWorkerCompleted);
            //当前进程
            m_process = Process.GetCurrentProcess();
        }//func-end

        //释放
        public void Dispose() {
            // While running (or with a restart pending), Dispose only requests exit; the worker
            // then cancels and the resources stay alive.
            if (!m_state.Check(State.None)) {
                m_state.SetWhenEqual(State.ExitRequest, State.Running, State.Any);
            } else {
                m_worker.Dispose();
                m_worker = null;
                m_process = null;
            }
        }//func-end

        //触发间隔
        public int Interval {
            get { return m_interval; }
            set {
                lock (m_lockobj) {
                    if (value > 0) { m_interval = value; }
                }
            }
        }//func-end

        //工作完成事件，异步事件
        void worker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e) {
            // A Stop that arrives after the wait has ended ends the run as a stop does.
            if (m_state.Check(State.ExitRequest)) {
                //恢复状态
                m_state.Set(State.None);
                if (TimerAborted != null) {
                    TimerAborted(this, new EventArgs());
                }
                return;
            }
            if (e.Cancelled) {
                //终止计时器
                Dispose();
                return;
            }
            // A Restart that arrives after the wait has ended starts the timer again with the
            // run's own delay. Test and write are one step, so a Stop in between is not lost.
            if (m_state.SetWhenEqual(State.None, State.Any)) {
                Start(m_delay, (CallBackMethodHandler)e.Result);
                return;
            }

            //执行触发事件
            if (m_state.Check(State.Running)) {
                //恢复状态
                m_state.Set(State.None);
                // A callback passed to Start replaces the Elapsed event for that run.
                if (e.Result != null && e.Result is CallBackMethodHandler) {
                    ((CallBackMethodHandler)e.Result)();
                } else {
                    if (Elapsed != null) { Elapsed(this, new EventArgs()); }
                }
            }//func-end
        }//func-end

        //工作正式执行
        void worker_DoWork(object sender, DoWorkEventArgs e) {
            object[] args = (object[])e.Argument;
            int delayMilliseconds = (int)args[0];

            //开始时间
            int _tickcount_now = System.Environment.TickCount;
            //计时起点
            int _tickcount_origin = _tickcount_now;

            //执行等待，精确到某1毫秒
            int _elapsed = _tickcount_now - _tickcount_origin;
            //循环
            //不要超过最大值
            while (_elapsed < delayMilliseconds) {
                //作废判断，在事件触发动作时，如果已经失去父进程或计时器进入作废状态
                if (m_process.HasExited || m_state.Check(State.ExitRequest)) {
                    _elapsed = -1;//重复置为-1，为了退出循环
                    args[1] = null;//清空
                    //外部操作
                    e.Cancel = true; break;
                }//if-end

                //计时器重启
                if (m_state.SetWhenEqual(State.Running, State.Any)) {
                    // Any marks a restart: the start point is reset so the full delay counts
                    // again. Test and write are one step, so a Stop in between is not lost.
                    _tickcount_origin = System.Environment.TickCount;//重设计时起点
                    //工作间隔
                    Thread.Sleep(30);
                    continue;
                }//func-end

                //统计时间
                _tickcount_now = System.Environment.TickCount;
                //计算实际时间，处理过最大值
                if (_tickcount_now >= _tickcount_origin) {
                    _elapsed = _tickcount_now - _tickcount_origin;
                } else {
                    // Handles TickCount wrapping from int.MaxValue to int.MinValue, so the span
                    // stays positive.
                    _elapsed = (int.MaxValue - _tickcount_origin)
                            + (_tickcount_now - int.MinValue);
                }
                //工作间隔
                Thread.Sleep(30);
            }//loop-end

            //返回结果
            e.Result = args[1];
            //工作间隔
            Thread.Sleep(30);
        }//func-end

        //开始计时
        public void Start() {
            Start(Interval, null);
        }//func-end
        //开始计时
        public void Start(int _delayMilliseconds) {
            Start(_delayMilliseconds, null);
        }//func-end

        /// <summary>
        /// 开始计时，启动计时器
        /// 重复Start操作无效
        /// </summary>
        /// <param name="_delayMilliseconds">执行方法"_method"等待时间；毫秒</param>
        /// <param name="_method"></param>
        public void Start(int _delayMilliseconds, CallBackMethodHandler _method) {
            // Repeated Start calls while running or stopping are ignored.
            if (m_process.HasExited || !m_state.Check(State.None)) { return; }
            m_state.Set(State.Running);
            m_delay = _delayMilliseconds;
            //传递的参数
            object[] args = new object[] { _delayMilliseconds, _method };
            //执行异步计时任务
            m_worker.RunWorkerAsync(args);
        }//func-end
        //重新计时，启动
        //可防止多重启动隐患
        public void Restart() {
            if (m_process.HasExited) { return; }
            if (m_state.Check(State.Running)) {
                // A restart is handled by the worker, which avoids a second background job.
                m_state.SetWhenEqual(State.Any, State.Running);
            } else {
                Start();
            }
        }//func-end
        //停止计时
        public void Stop() {
            // Only a running timer, or one with a restart pending (Any), can be asked to stop; the
            // worker then ends early, the state returns to None and TimerAborted is raised.
            m_state.SetWhenEqual(State.ExitRequest, State.Running, State.Any);
        }//func-end

        //是否正在运行
        public bool IsRunning { get { return m_state.Check(State.Running); } }

        //定义方法，用于控制
        public delegate void CallBackMethodHandler();
    }//cls-end
}
