/*
 * Runs one process-wide background thread that checks this process's own memory on a schedule.
 * When the working set passes a limit, it logs the paged and working set sizes. GetWatcher hands
 * out the single instance. Start launches the loop thread and Stop ends it, both under the same
 * type lock, and calling either one twice in a row throws. The loop and Stop share the isStarted
 * flag, and the loop exits at its next wake-up after Stop clears it. Two certificate callbacks
 * accept a certificate only when the SSL policy errors are None.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;

namespace SQLCRLib
{ 
    public class Watcher
    {
        /// <summary>
        /// A check runs at loop minutes 0, 4, 8 and so on, because each pass of the loop sleeps one
        /// minute.
        /// </summary>
        private int checkIntervalMinutes = 4;
        /// <summary>
        /// 52428800 bytes is 50 × 1024 × 1024; CheckMemory compares it with WorkingSet64.
        /// </summary>
        private int memoryLimit = 52428800; //50 MB
        private TimeSpan restartPeriod = new TimeSpan(10, 0, 0);
        private int retryCount = 3;
        private string logFileName = "Watcher.log";
        private int counter;
        private DateTime startTime;
        private Process currentProcess = Process.GetCurrentProcess();
        private Thread watchThread;
        private bool isChecking;
        private bool isStopping;
        private SQLCRLib.ServerSessions.Version1.CTaskInfo taskInfo;
        private static Watcher instance = null;

        private bool isStarted;
        private SslPolicyErrors lastSslPolicyErrors;

        /// <summary>
        /// Private, so GetWatcher is the only way to obtain an instance.
        /// </summary>
        private Watcher() { }

        /// <summary>
        /// The check and the create are under the lock that Start and Stop share, so only one
        /// instance is built.
        /// </summary>
        public static Watcher GetWatcher()
        { 
            lock (typeof(Watcher))
            {
                if (instance == null)
                {
                    instance = new Watcher();
                }
                return instance;
            }
        }

        /// <summary>
        /// Runs on watchThread until isStarted is cleared. An exception from a check is logged and
        /// the loop carries on. The flag is only read again after each one-minute sleep.
        /// </summary>
        private void WatchLoop()
        {
            int minutes = 0;
            while(isStarted)
            {
                try
                {
                    if (minutes % checkIntervalMinutes == 0)
                    {
                        CheckMemory();
                    }
                }
                catch( Exception exception )
                {
                    Trace.TraceInformation(exception.ToString());
                }
                Thread.Sleep(60000);
                minutes++;
            }
        }

        private void CheckMemory()
        {
            DateTime now = DateTime.Now;
            TimeSpan uptime = new TimeSpan(now.Ticks - startTime.Ticks);
            currentProcess.Refresh();
            // The limit is compared with the working set size, one of the values logged.
            if (currentProcess.WorkingSet64 > memoryLimit) // if watch dog process uses more than 50 MB we display warning message
            {
                // Sizes are divided by 1,000,000 with integer division, so 60,500,000 bytes is
                // logged as 60.
                string memoryInfo = StringResolver.ResolveString(-815919465) + (currentProcess.PeakPagedMemorySize64 / 1000000) + StringResolver.ResolveString(-815907835) + (currentProcess.PagedMemorySize64 / 1000000);
                memoryInfo = memoryInfo + StringResolver.ResolveString(-815919478) + (currentProcess.PeakWorkingSet64 / 1000000) + StringResolver.ResolveString(-815907835) + (currentProcess.WorkingSet64 / 1000000);
                Trace.TraceInformation("APP Info - Watch Dog, " + memoryInfo);
            }
        }
        /// <summary>
        /// Has the RemoteCertificateValidationCallback shape. It accepts only a certificate with no
        /// policy errors, and stores the errors it was given in lastSslPolicyErrors.
        /// </summary>
        private bool ValidateServerCertificate(Object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors sslPolicyErrors)
        {
            lastSslPolicyErrors = sslPolicyErrors;
            if (sslPolicyErrors == SslPolicyErrors.None)
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// Same test as ValidateServerCertificate, but without storing the errors.
        /// </summary>
        private bool CheckServerCertificate(Object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors sslPolicyErrors)
        {
            return sslPolicyErrors == SslPolicyErrors.None;
        }
        /// <summary>
        /// Assignments are ignored; only Start and Stop change the value.
        /// </summary>
        public bool IsStarted { 
            get { return isStarted; }
            set { }
        }

        /// <summary>
        /// isStarted is set before the thread starts, so the loop's first test passes. With minutes
        /// at 0, that first pass runs a check at once.
        /// </summary>
        public void Start()
        {
            lock (typeof(Watcher))
            {
                if(isStarted)
                {
                    throw new InvalidOperationException(ResourceStrings.GetResourceString053());
                }
                isStarted = true;
                watchThread = new Thread(new ThreadStart(WatchLoop));
                startTime = DateTime.Now;
                watchThread.Start();
                Trace.TraceInformation(ResourceStrings.GetResourceString055());
            }
        }

        /// <summary>
        /// After the flag is cleared, the loop can still be in a sleep of up to 60 seconds. Join
        /// waits at most 15 of those seconds before Abort is called.
        /// </summary>
        public void Stop()
        {
            lock( typeof(Watcher) )
            {
                if(!isStarted)
                {
                    throw new InvalidOperationException(ResourceStrings.GetResourceString054());
                }
                isStarted = false;
                // A thread sleeping in Thread.Sleep is alive too, so it is ended before a later
                // Start can make its loop run again.
                if (watchThread.IsAlive)
                {
                    watchThread.Join(15000);
                    watchThread.Abort();
                }
            }
        }
    }
}
