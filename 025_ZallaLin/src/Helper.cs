using System;
using ArgentEventBlocks;

namespace ZallaLin
{
    public partial class Helper : IDisposable
    {
        // Fields

        private static log4net.ILog log = log4net.LogManager.GetLogger("Helper");

        /// <summary>
        /// Get the error code for the last error that occurred.
        /// </summary>
        public uint LastErrorCode
        {
            get { return m_lastErrorCode; }
            set { m_lastErrorCode = value; }
        }
        private uint m_lastErrorCode = 0;

        /// <summary>
        /// Get the text desciption of the last error that occurred.
        /// </summary>
        public string LastError
        {
            get { return m_lastError; }
            set { m_lastError = value; }
        }
        private string m_lastError;

        /// <summary>
        /// Pointer to the memory that holds the arguments to the API 
        /// ReqEvtLog from the last time it was called.
        /// </summary>
        unsafe private ReqEvtLogQuery* m_pReqEvtLogQuery = null;

        /// <summary>
        /// Delegate to the method that is called when data has been lost.
        /// </summary>
        private ObleDor.NotifyDataLoss m_fnNotifyDataLoss = null;



        #region IDisposable Members

        /// <summary>
        /// Dispose of the resources.
        /// </summary>
        /// <param name="disposing"></param>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Release unmanaged resources.
                // Don't do this if the GC has invoked us because there's no guarantee
                // the the unmanaged resources are still around.
                ReleaseResources(); 
            }
        }

        /// <summary>
        /// Implementation of IDisposable.Dispose.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);

            // Take this object off the finalization queue and prevent
            // finalization of this object from happening.
            GC.SuppressFinalize(this); 
        }

        #endregion
    }
}
