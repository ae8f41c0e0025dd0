/*
 * Runs one background thread, shared through a lazily created singleton, that purges expired
 * artifacts from the global Artifacts store once a second while the running flag is set.
 */
using System.Threading;

namespace PRIVITIA.Welfare.Common.Security.Publisher
{
    public class ArtifactCleaner
    {
        private static readonly object _lock = new object();
        private static ArtifactCleaner instance = null;
        private static Thread _thread;
        private bool _threadRunning;

        public static ArtifactCleaner Instance
        {
            // The lock keeps two concurrent first callers from each creating an instance.
            get { lock (_lock) { if (instance == null) { instance = new ArtifactCleaner(); } return instance; } }
        }

        private ArtifactCleaner()
        {
            _thread = new Thread(new ThreadStart(ThreadMain));
            _thread.IsBackground = true;
            _threadRunning = false;
        }

        public void StopCleaner()
        {
            _threadRunning = false;
        }

        private void ThreadMain()
        {
            while (_threadRunning)
            {
                Artifacts.RemoveNonActive();
                System.Threading.Thread.Sleep(1000);
            }
        }

        public void StartCleaner()
        {
            // The locked flag check means repeated starts, such as one from every new Publisher, start
            // the thread only once; a start after a stop waits for the old thread and runs a new one.
            lock (_lock)
            {
                if (!_threadRunning)
                {
                    if ((_thread.ThreadState & ThreadState.Unstarted) == 0)
                    {
                        _thread.Join();
                        _thread = new Thread(new ThreadStart(ThreadMain));
                        _thread.IsBackground = true;
                    }
                    _threadRunning = true;
                    _thread.Start();
                }
            }
        }
    }
}
