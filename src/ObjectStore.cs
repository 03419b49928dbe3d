/*
 * Base for data stores that work against one OleDb database and a folder of exported DBF files.
 * The constructor opens a single connection and creates three commands on it, which derived stores
 * reuse for their queries. Dispose closes and releases them, and because connect runs only from
 * the constructor, an instance cannot reconnect after disposal. Derived stores also share a
 * progress counter, which _postMessage formats into status messages, and they raise the Updated
 * event through OnUpdated.
 */
using System;
using System.Data;
using System.Data.OleDb;
using Agent.Models;
using NLog;

namespace Agent.DL
{
    public abstract class ObjectStore : IDisposable
    {
        private static Logger logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// all inherited data-store classes will have to support the following basic APIs
        /// </summary>
        public abstract DLResponse CreateTable();
        public abstract DLResponse TruncateTable();


        /// <summary>
        /// Opened once by the constructor and reset to null by Dispose, so a second Dispose call
        /// does nothing.
        /// </summary>
        protected OleDbConnection conn;
        protected OleDbCommand cmdInsert, cmdUpdate, cmdSelect;
        protected string _connectionString;
        protected string _dbfExportFolder;

        /// <summary>
        /// Progress state read by _postMessage; when progressbarMaxValue is 0 or less, messages
        /// carry no counter.
        /// </summary>
        protected int progressbarMaxValue;
        protected int progressbarValue;


        /// <summary>
        /// Backing delegate for Updated; subscribers are added and removed without a lock, through
        /// compare-and-swap loops.
        /// </summary>
        private UpdateEventHandler updated;
        public event UpdateEventHandler Updated
        {
            add
            {
                UpdateEventHandler handler = updated;
                UpdateEventHandler assumed;
                // Builds the combined delegate from a snapshot and stores it only if the field
                // still holds that snapshot; if another thread changed it meanwhile,
                // CompareExchange returns the newer value and the loop retries with it, so no
                // concurrent subscription is lost.
                do
                {
                    assumed = handler;
                    UpdateEventHandler combined = (UpdateEventHandler)Delegate.Combine(assumed, value);
                    handler = System.Threading.Interlocked.CompareExchange(ref updated, combined, assumed);
                } while (handler != assumed);
            }
            remove
            {
                UpdateEventHandler handler = updated;
                UpdateEventHandler assumed;
                // Same retry loop as add; Delegate.Remove leaves the list unchanged when value was
                // never subscribed.
                do
                {
                    assumed = handler;
                    UpdateEventHandler removed = (UpdateEventHandler)Delegate.Remove(assumed, value);
                    handler = System.Threading.Interlocked.CompareExchange(ref updated, removed, assumed);
                } while (handler != assumed);
            }
        }

        public ObjectStore(string connectionString, string dbfExportFolder)
        {
            logger.Debug("init ObjectStore");
            _dbfExportFolder = dbfExportFolder;
            _connectionString = connectionString;

            // Connecting here means a bad connection string fails construction, after the error is
            // logged.
            connect();
        }

        private void connect()
        {
            logger.Debug("enter ObjectStore.connect");
            try
            {
                // The null check keeps a repeated call from replacing an already open connection.
                if (conn == null)
                {
                    conn = new OleDbConnection(_connectionString);
                    conn.Open();

                    cmdInsert = conn.CreateCommand();
                    cmdUpdate = conn.CreateCommand();
                    cmdSelect = conn.CreateCommand();            
                }
            }
            catch (Exception ex)
            {
                logger.Error(ex.Message);
                throw ex;
            }
        }

        public void Dispose()
        {
            try
            {
                if ( conn != null)
                {
                    // Close is called only on an open connection; the commands and connection are
                    // then disposed and conn cleared.
                    if (conn.State == ConnectionState.Open)
                        conn.Close();

                    cmdInsert.Dispose();
                    cmdUpdate.Dispose();
                    cmdSelect.Dispose();
                    conn.Dispose();
                    conn = null;
                }
            }
            catch (Exception ex)
            {
                logger.Error(ex.Message);
                throw ex;
            }
        }

        public bool isDBFFileExists(string filename)
        {
            // Uses the file name as given, extension included, unlike dropDBFFiles, which appends
            // its own extensions.
            string file = System.IO.Path.Combine(_dbfExportFolder, filename);
            return System.IO.File.Exists(file);
        }

        public bool dropDBFFiles(string filename)
        {
            bool bResult = false;
            // For a base name such as DRUG this deletes DRUG.DBF and then DRUG.CDX in the export
            // folder; a missing file is skipped, and true means no delete threw, not that anything
            // was removed.
            string file = System.IO.Path.Combine(_dbfExportFolder, filename + ".DBF");
            try
            {
                if (System.IO.File.Exists(file))
                    System.IO.File.Delete(file);

                file = System.IO.Path.Combine(_dbfExportFolder, filename + ".CDX");
                if (System.IO.File.Exists(file))
                    System.IO.File.Delete(file);

                bResult = true;
            }
            catch (Exception ex)
            {
                logger.Error(ex.Message);
            }
            return bResult;
        }


        protected virtual void OnUpdated(EventArgs e)
        {
            // Invokes every subscriber with this store as the sender.
            if (updated != null)
                updated(this, e);
        }

        protected PAgentEventArgs _postMessage(string msg)
        {
            PAgentEventArgs ps = new PAgentEventArgs();
            // With progressbarValue 3 and progressbarMaxValue 10, the message "saving" becomes
            // "3/10 saving".
            if (progressbarMaxValue > 0)
                ps.Message = string.Format("{0}/{1} {2}", progressbarValue, progressbarMaxValue, msg);
            else
                ps.Message = msg;

            return ps;
        }

        /// <summary>
        /// Call before a batch with its item count, then call _moveProgressbar once per item so the
        /// counter in _postMessage advances.
        /// </summary>
        protected void _resetProgressbar(int maxValue)
        {
            progressbarMaxValue = maxValue;
            progressbarValue = 0;
        }

        protected void _moveProgressbar()
        {
            progressbarValue++;
        }
    }
}
