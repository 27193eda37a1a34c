/*
 * Wraps a native player reached through the raw pointer m_pNativePlayer, alongside managed
 * settings (node name, timeout, environment variables, error state) and callback delegates, each
 * exposed as a plain get/set property. Delegates are only stored here; nothing in this class
 * invokes them. Releasing the native side goes through DestroyNativePlayer, reached from
 * DisposeNativePlayer and from the Dispose pattern, and Dispose() also suppresses finalization.
 */
using System;
using System.Collections.Generic;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using System.Security.Cryptography;

namespace LorvoRa {
    public partial class AAMVBPlayer : IDisposable
    {
        private string m_AGNodeName;
        private int m_Timeout;
        private Dictionary<string, Object> m_EnvironmentVars;
        private bool m_ErrorStatus;
        private fnMessageHandle m_fnWriteStatus;
        private fnMessageHandle m_fnDoMessage;
        private fnParamHandle m_fnGetAGVar;
        private fnGetCMDBXVarHandle m_fnGetCMDBXVar;
        private fnGetCMDBXExtraVarHandle m_fnGetCMDBXExtraVar;
        private string m_error;

        /// <summary>
        /// Destroys the native player only when the pointer is set, so calling this with no native
        /// player does nothing.
        /// </summary>
        private unsafe void DisposeNativePlayer()
        {
            if (this.m_pNativePlayer != null)
            {
                this.DestroyNativePlayer();
            }
        }

        /// <summary>
        /// Raw pointer to the native player, which code in this class releases through
        /// DestroyNativePlayer; null means there is nothing to destroy.
        /// </summary>
        protected unsafe NativeVBPlayer* m_pNativePlayer;

        public string AGNodeName
        {
            get
            {
                return this.m_AGNodeName;
            }
            set
            {
                this.m_AGNodeName = value;
            }
        }

        public int Timeout
        {
            get
            {
                return this.m_Timeout;
            }
            set
            {
                this.m_Timeout = value;
            }
        }

        /// <summary>
        /// The getter hands out the stored dictionary itself, not a copy, so callers that add or
        /// remove entries change this player's environment variables directly.
        /// </summary>
        public Dictionary<string, Object> EnvironmentVars
        {
            get
            {
                return this.m_EnvironmentVars;
            }
            set
            {
                this.m_EnvironmentVars = value;
            }
        }

        public bool ErrorStatus
        {
            // MarshalAs U1 makes the bool cross an interop boundary as a single byte, not a
            // four-byte Win32 BOOL.
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                return this.m_ErrorStatus;
            }
            [param: MarshalAs(UnmanagedType.U1)]
            set
            {
                this.m_ErrorStatus = value;
            }
        }

        public fnMessageHandle fnWriteStatus
        {
            get
            {
                return this.m_fnWriteStatus;
            }
            set
            {
                this.m_fnWriteStatus = value;
            }
        }

        public fnMessageHandle fnDoMessage
        {
            get
            {
                return this.m_fnDoMessage;
            }
            set
            {
                this.m_fnDoMessage = value;
            }
        }

        public fnParamHandle fnGetAGVar
        {
            get
            {
                return this.m_fnGetAGVar;
            }
            set
            {
                this.m_fnGetAGVar = value;
            }
        }

        public fnGetCMDBXVarHandle fnGetCMDBXVar
        {
            get
            {
                return this.m_fnGetCMDBXVar;
            }
            set
            {
                this.m_fnGetCMDBXVar = value;
            }
        }

        public fnGetCMDBXExtraVarHandle fnGetCMDBXExtraVar
        {
            get
            {
                return this.m_fnGetCMDBXExtraVar;
            }
            set
            {
                this.m_fnGetCMDBXExtraVar = value;
            }
        }

        public string error
        {
            get
            {
                return this.m_error;
            }
            set
            {
                this.m_error = value;
            }
        }

        [HandleProcessCorruptedStateExceptions]
        protected virtual unsafe void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                if (this.m_pNativePlayer != null)
                {
                    this.DestroyNativePlayer();
                }
            }
            else
            {
                this.DestroyNativePlayer();
            }
        }

        public void Dispose()
        {
            // Passing true selects the managed-dispose branch, and SuppressFinalize then stops the
            // garbage collector from calling a finalizer on this object afterward.
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
