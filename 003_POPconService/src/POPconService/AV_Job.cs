/*
 * Holds one scan job: a file name, the infection result and virus name, and a ManualResetEvent,
 * created unsignaled, that other threads can wait on.
 */
using System;
using System.Threading;


namespace POPconService {
    class AV_Job
    {
        public String   filename;
        public Boolean  is_infected;
        public String   virusname;
        public ManualResetEvent scan_finished;

        /// <summary>
        /// Both constructors run this first, so each job starts with empty strings, no infection,
        /// and its own fresh event; calling it again replaces the event object.
        /// </summary>
        public void
        Init ()
        {
            filename    ="";
            is_infected = false;
            virusname   = "";
            scan_finished = new ManualResetEvent(false);        // created in the non-signaled state
        }

        public AV_Job ()
        {
            Init();
        }

        public AV_Job (String fname)
        {
            Init();
            filename = fname;
        }

    }

}
