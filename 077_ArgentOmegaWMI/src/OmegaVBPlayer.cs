/*
 * Holds a player's settings and callback delegates, offers wildcard, regular-expression and
 * password-decoding helpers, and owns a pointer to a native player. Disposal frees that native
 * object only when the pointer is non-null, and an explicit Dispose tells the runtime to skip
 * finalization afterward.
 */
using System;
using System.Text.RegularExpressions;
using DrasaRex;
using DrareVel;
using System.Data.SqlClient;
using System.Data.SqlTypes;
using System.Runtime.ExceptionServices;


namespace ArgentOmegaWMI
{
    public partial class OmegaVBPlayer : IDisposable
    {
        #region Properties
        public string logon { get; set; }
        public string password { get; set; }
        public string rulename { get; set; }
        public bool bSavePredictor { get; set; }
        public bool bGUITest { get; set; }
        public string service { get; set; }
        public string port { get; set; }
        public fnEventHandle fnFireEvent { get; set; }
        public fnEventHandle fnCorrectEvent { get; set; }
        public fnPredictorHandle fnSavePredictor { get; set; }
        public fnMessageHandle fnWriteStatus { get; set; }
        public fnMessageHandle fnDoMessage { get; set; }
        public fnParamHandle fnGetParam { get; set; }
        public fnParamHandle fnGetAGVar { get; set; }
        public fnGetCMDBXVarHandle fnGetCMDBXVar { get; set; }
        public fnGetCMDBXExtraVarHandle fnGetCMDBXExtraVar { get; set; }
        public string error { get; set; }
        #endregion

        #region VB Helper Wrapper Functions
        public bool MatchWildcard(string text, string wildcard, bool bMatchCase)
        {
            // The wildcard is turned into a Regex by Utilities.IsLikeRegEx, with bMatchCase passed
            // through so case handling matches MatchRegEx.
            Regex reg = Utilities.IsLikeRegEx(wildcard, bMatchCase, false, false);
            return reg.IsMatch(text);
        }

        public bool MatchRegEx(string text, string regex, bool bMatchCase)
        {
            // A new Regex is built on every call; an invalid pattern makes the constructor throw,
            // and bMatchCase false adds IgnoreCase.
            Regex reg = new Regex(regex, bMatchCase ? RegexOptions.None : RegexOptions.IgnoreCase);
            return reg.IsMatch(text);
        }

        public string DecryptPassword(string encryptedText)
        {
            // Starts empty, so the result is an empty string if DecodePassword leaves it
            // unchanged.
            string text = "";
            CoreHelper.DecodePassword(encryptedText, ref text, false);
            return text;
        }

        #endregion

        #region Dispose
        private unsafe void ReleaseNativePlayer()
        {
            if (this.m_pNativePlayer != null)
            {
                this.FreeNativePlayer();
            }
        }

        [HandleProcessCorruptedStateExceptions]
        protected virtual unsafe void Dispose(bool disposing)
        {
            // Both branches do the same thing, so native memory is freed whether the call comes
            // from Dispose() or from finalization.
            if (disposing)
            {
                if (this.m_pNativePlayer != null)
                {
                    this.FreeNativePlayer();
                }
            }
            else if (this.m_pNativePlayer != null)
            {
                this.FreeNativePlayer();
            }
        }


        public unsafe void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }
        #endregion

        #region native members
        /// <summary>
        /// Null means there is no native player to free; every release path checks this first.
        /// </summary>
        protected unsafe NativeVBPlayer* m_pNativePlayer;
        #endregion
    }
}
