using System;
using System.Reflection;
using System.Windows.Forms;
using Siemens.SQLStarter.Dependency.Logger;

namespace Siemens.SQLStarter.SampleWindow
{
    /// <summary>
    /// Window that asks the user to wait while the service pack setup runs.
    /// It closes itself once waitWindowFlag is set.
    /// </summary>
    public class WaitWindow : Form
    {
        #region Public variable

        /// <summary>
        /// Set to true when the setup has finished and the window shall close
        /// </summary>
        public static bool waitWindowFlag;

        #endregion

        #region Private variable

        private readonly ILogger m_Logger;
        private readonly Timer m_Timer;

        #endregion

        #region Constructor

        /// <summary>
        /// Creates the window showing the given message
        /// </summary>
        /// <param name="message">message shown to the user</param>
        /// <param name="logger">log module</param>
        public WaitWindow(string message, ILogger logger)
        {
            m_Logger = logger;
            Text = "SQL Starter";
            Width = 480;
            Height = 140;
            StartPosition = FormStartPosition.CenterScreen;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            ControlBox = false;
            TopMost = true;
            Controls.Add(new Label { Text = message, Dock = DockStyle.Fill, TextAlign = global::System.Drawing.ContentAlignment.MiddleCenter });
            m_Timer = new Timer { Interval = 500 };
            m_Timer.Tick += OnTimerTick;
            m_Timer.Start();
        }

        #endregion

        #region Private Method

        private void OnTimerTick(object sender, EventArgs e)
        {
            if (!waitWindowFlag)
                return;
            m_Timer.Stop();
            m_Logger.LogMessage(Log.LogTypes.MSG_INFORMATION, MethodBase.GetCurrentMethod().Name, "Wait window closed");
            Close();
        }

        #endregion
    }
}
