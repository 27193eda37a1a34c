// The window installer's start, written from its pages' callers: it readies the setup engine, finds what is
// installed and opens the first page; the pages then open one another and the last one closed ends the program.
using System;
using System.Drawing;
using System.Windows.Forms;
using CalneNia;
using NorriTix;

namespace SETUP
{
    static class Program
    {
        public static Color g_setupBkColor = SystemColors.Control;

        [STAThread]
        static int Main(string[] args)
        {
            Application.EnableVisualStyles();
            OmegaSetupCore.Initialize(
                (format, a) => MessageBox.Show(string.Format(format, a), CalneNia.GlobalVariables.ProductName),
                (percent, format, a) => { string text = string.IsNullOrEmpty(format) ? string.Empty : string.Format(format, a); Progress.message = text; Progress.UpdateProgess(false); return text; },
                (format, a) => MessageBox.Show(string.Format(format, a), CalneNia.GlobalVariables.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error),
                false);
            try
            {
                OmegaSetupCore.ParseArguments(args);
                if (!OmegaSetupCore.TestInstalledComponents(out string err))
                {
                    MessageBox.Show(err, CalneNia.GlobalVariables.ProductName);
                    return 1;
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, CalneNia.GlobalVariables.ProductName);
                return 1;
            }
            CalneNia.GlobalVariables.g_operation = SetupOper.SETUP_INSTALL;
            new Setup().Show();
            Application.Run();
            return 0;
        }
    }
}
