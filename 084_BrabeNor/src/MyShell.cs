/*
 * Extends the SSH shell component with accumulated output and error text and an auto-reset output
 * signal. It checks the last output line for a password prompt and waits until output stops.
 */
using System;

namespace BrabeNor
{
    internal class MyShell : nsoftware.IPWorksSSH.Sshell
    {
        public string outputString { get; set; } = string.Empty;
        public string errorString { get; set; } = string.Empty;
        public System.Threading.EventWaitHandle eventOutput = new System.Threading.EventWaitHandle(false, System.Threading.EventResetMode.AutoReset);

        public bool IsPasswordPrompt(string passwordPrompt)
        {
            if (String.IsNullOrEmpty(passwordPrompt)) return false;
            string LastLine = DrareVel.StringExtensions.GetOutputLastLine(this.outputString);


            // A prompt containing '*' or '?' is matched as a wildcard pattern against the last
            // line; otherwise a suffix test is used.
            if (passwordPrompt.IndexOfAny(new char[] { '*', '?' }) >= 0)
            {
                return DrareVel.Utilities.IsLikeRegEx(passwordPrompt, false, false, false).IsMatch(LastLine);

            }

            return LastLine.EndsWith(passwordPrompt);
        }

        public void WaitQuietLapse(int timeout)
        {
            do
            {

                // The timeout is in seconds. A full lapse with no signal counts as quiet output
                // and returns normally; seeing the paging marker throws.
                if (!this.eventOutput.WaitOne(timeout * 1000))
                    return;

                if (!(String.IsNullOrEmpty(this.ErrorMessage)))
                    throw new DrareVel.MyUserException(this.ErrorMessage);


            } while (this.outputString.IndexOf("<--- More --->") < 0);

            throw new DrareVel.MyUserException("Incomplete configuration is downloaded. Check if paging-off command is specified correctly.\r\nPossible choices include 'terminal length 0' (default) and 'terminal pager 0'");
        }
    }
}
