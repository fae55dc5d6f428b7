/*
 * Runs virus scans for other threads through a shared queue: Scan_File enqueues a job and blocks
 * until the worker thread signals that job or the shutdown event fires. Execute is the worker
 * loop. On each pass it may refresh the license and the engine's signature database, at most every
 * 12 hours. It then makes sure the engine is loaded, takes at most one job and waits half a second
 * on the shutdown event. License and Config must be set before Execute runs, since the loop reads
 * them on every pass, and scans happen only under a PRO license with antivirus enabled.
 */
using System;



using System.Threading;

using POPcon;


namespace POPconService
{
    public class cAV_Worker
    {
        // Internal data
        static System.Collections.Concurrent.ConcurrentQueue<AV_Job> queue = new System.Collections.Concurrent.ConcurrentQueue<AV_Job>();


        public Seldenix.LicensingWithoutUI License;
        public POPconConfiguration Config;
        /// <summary>
        /// Static like the queue, so every instance reports one version; it stays
        /// "&lt;loading..&gt;" until an engine load succeeds.
        /// </summary>
        static string current_version = "<loading..>";

        public void Scan_File(string filename, ref ManualResetEvent P_shutdownEventMain, out bool is_infected, out string virusname)
        {
            POPconLogWriter.debuglog("Scan_File (queing virusscan): " + filename);

            AV_Job job = new AV_Job(filename);
            queue.Enqueue(job);


            // Whichever handle signals first ends the wait; if shutdown comes first, the job's
            // fields are returned as they stand, without a scan.
            WaitHandle.WaitAny(new WaitHandle[] { job.scan_finished, P_shutdownEventMain });
            POPconLogWriter.debuglog("Scan_File (returning result): " + job.is_infected.ToString() + " " + job.virusname);

            is_infected = job.is_infected;
            virusname = job.virusname;
        }

        public void Execute(ref ManualResetEvent P_shutdownEventMain)
        {
            POPconLogWriter.debuglog("AV_Worker.Execute");
            // One engine instance lives for the whole loop and is unloaded and reloaded around
            // each update.
            POPconAV.AVEngine AV_engine = new POPconAV.AVEngine();

            // ensure we always run on the first iterationof the main loop
            DateTime lastUpdate = DateTime.Now.AddDays(-1);

            while (true)
            {
                // Check if we are eligiple for AV updates
                if ((DateTime.Now - lastUpdate).TotalHours > 12 && License.Licensed_as_PRO())
                {
                    // reload AV engine to prevent memory issues because
                    // this is a long living service
                    lastUpdate = DateTime.Now;
                    try
                    {
                        AV_engine.Unload_Engine();
                    }
                    catch (Exception ex)
                    {
                        POPconLogWriter.exceptionlog("AV_Worker exception when Unload_Engine:\n" + ex.ToString());

                        System.Threading.Thread.Sleep(30000);

                        // restore last Update  to perform another cycle immediatley
                        lastUpdate = DateTime.Now.AddDays(-1);

                        // After a failed unload the pass skips job handling, and the reset
                        // timestamp makes the next pass retry the update at once.
                        continue;
                    }

                    // check for new license keys
                    POPconLogWriter.debuglog ("AV_Worker Checking for AV updates");

                    // Runs before the state check so that the decision below uses the refreshed
                    // license.
                    License.Validate_license_online();

                    POPconLogWriter.debuglog (string.Format ("AV_Worker: Lstate: {0}, AVdate: {1}, AVenabled: {2} ",
                                                            License.Licensestate(), License.AV_end_date, Config.Enable_Antivirus));


                    // Updates require a full license, or a limited one whose antivirus end date
                    // has not yet passed.
                    if (    License.Licensestate() == Licensing.States.Licensed ||
                           (License.Licensestate() == Licensing.States.Limited && License.AV_end_date >= DateTime.Now))
                    {
                        if (Config.Enable_Antivirus != 0)
                        { 
                            try
                            {
                                POPconLogWriter.debuglog("AV_Worker starting update");
                                AV_engine.Perform_DB_Updates();
                                POPconLogWriter.debuglog("AV_Worker finished update");

                                // The engine is loaded here only to read its database date and is
                                // then unloaded; the block below loads it again for scanning.
                                AV_engine.Load_Engine();
                                current_version = AV_engine.current_version_date().ToShortDateString();
                                POPconLogWriter.debuglog("New version: " + current_version);

                                AV_engine.Unload_Engine();
                            }
                            catch (Exception ex)
                            {
                                // something went wrong during the update,
                                // we log it and wait before going on
                                POPconLogWriter.exceptionlog("AV_Worker exception when updating av engine:\n" + ex.ToString());

                                System.Threading.Thread.Sleep(30000);


                                // lastUpdate is not reset on this path, so a failed update is
                                // retried only after another 12 hours, and the engine load waits
                                // for the next pass.
                                continue;
                            }
                        } else { POPconLogWriter.debuglog ("Antivirus Subsystem is DISABLED"); }
                    }
                }


                // make sure that the engine is loaded
                try
                {
                    // Runs on every pass, so an engine unloaded by the update branch is loaded
                    // again before any job is scanned.
                    if (License.Licensed_as_PRO() && Config.Enable_Antivirus != 0)
                    {
                        AV_engine.Load_Engine();
                        current_version = AV_engine.current_version_date().ToShortDateString();
                    }
                } catch (Exception ex)
                {
                    POPconLogWriter.exceptionlog("AV_Worker exception when Load_Engine:\n" + ex.ToString());

                    System.Threading.Thread.Sleep(30000);

                    // restore last Update  to perform another cycle immediatley
                    lastUpdate = DateTime.Now.AddDays(-1);
                }
                
                // Receive work
                AV_Job job;
                // Only one job is taken per pass, so with the 500 ms wait below the queue drains
                // at two jobs per second at most.
                if (queue.TryDequeue(out job))
                {
                    POPconLogWriter.debuglog("AV_Worker got a job: " + job.filename);
                    try
                    {
                        // Without a PRO license, or with antivirus disabled, the scan is skipped
                        // and the job keeps the values AV_Job gave it.
                        if(License.Licensed_as_PRO() && Config.Enable_Antivirus != 0)
                            AV_engine.Scan_file(job.filename, out job.is_infected, out job.virusname);
                    } catch (Exception ex)
                    {
                        POPconLogWriter.exceptionlog("AV_Worker exception when scanning file\n" + ex.ToString());

                        // a file that could not be scanned is reported as infected
                        job.is_infected = true;
                        job.virusname   = "AV_Worker exception when scanning file";
                    }


                    // Reached after a scan, a skipped scan or a failed one, so the thread waiting
                    // in Scan_File is released in each of these cases.
                    job.scan_finished.Set();
                }

                // wait some time for other things to do work (i.e. shutdown signals)
                if (P_shutdownEventMain.WaitOne(new System.TimeSpan(0, 0, 0, 0, 500), true))
                {
                    // Main should be stopped, shut down worker aswell
                    break;
                }
            }

            POPconLogWriter.debuglog ("AV_Worker exiting main loop");
        }

        /// <summary>
        /// Returns the short-date text of the engine's database version from the last successful
        /// load.
        /// </summary>
        public string GetCurrentVersion()
        {
            return current_version;
        }

        /// <summary>
        /// The loop reads License on each pass, so the new license is used from the next pass of
        /// Execute.
        /// </summary>
        public void SetLicense(Seldenix.LicensingWithoutUI newLicense)
        {
            License = newLicense;
        }

        /// <summary>
        /// Enable_Antivirus is read on each pass, so the new configuration also takes effect on the
        /// next pass.
        /// </summary>
        public void UpdateConfig(POPcon.POPconConfiguration newConfig)
        {
            Config = newConfig;
        }
    }
}
