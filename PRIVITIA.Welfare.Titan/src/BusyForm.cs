/*
 * Shows a busy window on its own STA thread, but only if Destroy has not been called within a
 * second of Create. Once shown, the window stays up for at least 1.5 seconds. All state is static,
 * so only one window is tracked at a time. Create starts the delayed thread, and Destroy either
 * stops it or closes the window.
 */
using System;
using System.Diagnostics;
using System.Threading;
using System.Windows.Forms;

namespace PRIVITIA.Welfare.Titan
{
    public partial class BusyForm : Form
    {
        /// <summary>
        /// Set by Destroy and checked by the delayed thread after its sleep, so an early Destroy
        /// means the window never appears.
        /// </summary>
        private static bool _destroyed;
        private static BusyForm _instance;
        private static Thread _openDialogThread;
        private static Stopwatch _stopWatch = new Stopwatch();
        private static readonly object _sync = new object();
        private const int DialogDelayTime = 1000;      
        private const double MinimumOpenTime = 1500;

        public BusyForm()
        {
            InitializeComponent();
        }

        public static void Create()
        {
            _destroyed = false; 
            _openDialogThread = new Thread(() =>
            {
                Thread.Sleep(DialogDelayTime);
                BusyForm form = null;
                lock (_sync)
                {
                    if (!_destroyed)
                    {
                        _stopWatch.Start();
                        _instance = new BusyForm();
                        _instance.FormClosed += (s, e) => _instance = null;
                        _instance.StartPosition = FormStartPosition.CenterScreen;
                        _instance.Icon = PRIVITIA.Welfare.Titan.Properties.Resources.CCC;
                        IntPtr handle = _instance.Handle;
                        form = _instance;
                    }
                }
                if (form != null)
                {
                    Application.Run(form);
                }
            });
                                                     
            _openDialogThread.SetApartmentState(ApartmentState.STA);
            _openDialogThread.IsBackground = true;
            _openDialogThread.Start();
        }

        public static void Destroy()
        {
            lock (_sync)
            {
                _destroyed = true;
            }
            if (_openDialogThread != null)
            {                
                // While the thread sleeps it is in WaitSleepJoin rather than Running, so it is not
                // aborted and the flag alone stops it.
                if (_openDialogThread.ThreadState.Equals(System.Threading.ThreadState.Running))
                {
                    _openDialogThread.Abort();
                }
            }

            if (_stopWatch != null && _stopWatch.IsRunning)
            {
                _stopWatch.Stop();
                TimeSpan ts = _stopWatch.Elapsed;
                if (ts.TotalMilliseconds < MinimumOpenTime)
                {
                    // For example, a window shown 400 ms ago keeps the caller blocked for 1100 ms
                    // more.
                    Thread.Sleep((int)(Math.Round(MinimumOpenTime) - ts.TotalMilliseconds));
                }
                _stopWatch.Reset();
            }

            if (_instance != null)
            {
                // The form was created on the dialog thread, so Close is marshalled there with
                // Invoke, which ends that thread's message loop.
                _instance.Invoke(new Action(() => { _instance.Close(); }));
                _instance = null;
            }
        }
    }
}
